/*
 * Builds its group-header row as a StatRow and keeps that row's AutoCreateCells in step with the
 * header's own AutoCreateCells value. CreateRow supplies the StatRow, InitializeRow binds the
 * row's property to this control's property, and PrepareDefaultStyleKey registers the view's
 * default style under this control's type.
 */
using System.Windows;
using System.Windows.Data;


namespace Xceed.Wpf.DataGrid
{
    public class StatGroupHeaderControl : RowGroupHeaderControl
    {
        /// <summary>
        /// Reuses StatRow's property identifier but gives this owner a default of true, so a header
        /// that never sets it still asks for auto-created cells.
        /// </summary>
        public static readonly DependencyProperty AutoCreateCellsProperty = StatRow.AutoCreateCellsProperty.AddOwner( 
            typeof( StatGroupHeaderControl ), new UIPropertyMetadata( true ) );


        public bool AutoCreateCells
        {
            get
            {
                return (bool)this.GetValue( StatGroupHeaderControl.AutoCreateCellsProperty );
            }

            set
            {
                this.SetValue( StatGroupHeaderControl.AutoCreateCellsProperty, value );
            }
        }

        protected override Row CreateRow()
        {
            return new StatRow();
        }

        protected override void InitializeRow( Row row )
        {
            base.InitializeRow( row );

            // Rows of any other type skip the binding.
            StatRow statRow = row as StatRow;
            if( statRow != null )
            {
                //sets the binding between properties on the call and on the row
                var binding = new Binding()
                {
                    Path = new PropertyPath( StatGroupHeaderControl.AutoCreateCellsProperty ), 
                    Source = this
                };
                BindingOperations.SetBinding( statRow, StatRow.AutoCreateCellsProperty, binding );
            }
        }

        protected internal override void PrepareDefaultStyleKey( Views.ViewBase view )
        {
            Views.ViewBase.SetDefaultStyleKey( this, view, typeof( StatGroupHeaderControl ), DefaultStyleKeyProperty );
        }
    }
}
