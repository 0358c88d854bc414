// Stand-in (stubs/): the validation library is not in the repository; only the members the callers use, written from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Validation
{
  /// <summary>
  /// Holds the validation expression of each control and grid cell it is given, checks them on
  /// request (Validate) or when the user leaves them (ValidationLevel.OnLeave), and shows the
  /// errors: the provider's icon beside a control, the grid's error cues on a cell (its
  /// ErrorDescription). An expression set on a template cell (a grid's DataRowTemplate) rules
  /// every cell made from it.
  /// </summary>
  public class ValidationProvider : Component, ISupportInitialize
  {
    public ValidationProvider()
    {
      m_errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
    }

    public Icon Icon
    {
      get { return m_errorProvider.Icon; }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Icon" );

        m_errorProvider.Icon = value;
      }
    }

    #region Expressions

    /// <summary>
    /// Sets the expression checked for the control's text; null removes it.
    /// </summary>
    public void SetValidationExpression( Control control, ValidationExpression expression )
    {
      if( control == null )
        throw new ArgumentNullException( "control" );

      if( this.SetExpression( control, expression ) )
        control.Leave += new EventHandler( this.OnControlLeave );
      else if( expression == null )
        control.Leave -= new EventHandler( this.OnControlLeave );
    }

    /// <summary>
    /// Sets the expression checked for the cell's value; null removes it. Handlers added to a
    /// template cell also run for the cells made from it, so OnLeave follows them.
    /// </summary>
    public void SetValidationExpression( Cell cell, ValidationExpression expression )
    {
      if( cell == null )
        throw new ArgumentNullException( "cell" );

      if( this.SetExpression( cell, expression ) )
        cell.EditLeft += new EditLeftEventHandler( this.OnCellEditLeft );
      else if( expression == null )
        cell.EditLeft -= new EditLeftEventHandler( this.OnCellEditLeft );
    }

    /// <summary>
    /// Returns true when target had no expression and now has one.
    /// </summary>
    private bool SetExpression( object target, ValidationExpression expression )
    {
      bool existed = m_expressions.ContainsKey( target );

      if( expression == null )
      {
        m_expressions.Remove( target );
        return false;
      }

      m_expressions[ target ] = expression;
      return !existed;
    }

    /// <summary>
    /// The cell's own expression, else the one of the template it was made from.
    /// </summary>
    private ValidationExpression GetExpression( Cell cell )
    {
      ValidationExpression expression;

      for( GridElementBase element = cell; element != null; element = element.Template )
      {
        if( m_expressions.TryGetValue( element, out expression ) )
          return expression;
      }

      return null;
    }

    #endregion

    #region Validate

    /// <summary>
    /// Validates the control and everything in it: its child controls and, in a grid, the cells
    /// of its rows and detail grids. Controls, rows and cells of excludedType (when not null) are
    /// skipped. Returns false when anything is invalid; with displayErrors, each checked control
    /// and cell shows its error or has it cleared.
    /// </summary>
    public bool Validate( Control control, bool displayErrors, Type excludedType )
    {
      if( control == null )
        throw new ArgumentNullException( "control" );

      if( ValidationProvider.IsExcluded( control, excludedType ) )
        return true;

      bool valid = true;
      ValidationExpression expression;

      if( m_expressions.TryGetValue( control, out expression ) )
        valid &= this.ValidateControl( control, expression, displayErrors );

      GridControl grid = control as GridControl;

      if( grid != null )
      {
        valid &= this.ValidateRows( grid.FixedHeaderRows, displayErrors, true, excludedType );
        valid &= this.ValidateRows( grid.HeaderRows, displayErrors, true, excludedType );
        valid &= this.ValidateRows( grid.DataRows, displayErrors, true, excludedType );
        valid &= this.ValidateRows( grid.FooterRows, displayErrors, true, excludedType );
        valid &= this.ValidateRows( grid.FixedFooterRows, displayErrors, true, excludedType );
      }

      foreach( Control child in control.Controls )
        valid &= this.Validate( child, displayErrors, excludedType );

      return valid;
    }

    /// <summary>
    /// Validates a row (each of its cells) or a cell. With recursive, a data row's detail grids
    /// are validated too (a cell has nothing under it). With displayErrors, each checked cell
    /// shows its error or has it cleared.
    /// </summary>
    public bool Validate( GridElement element, bool displayErrors, bool recursive )
    {
      if( element == null )
        throw new ArgumentNullException( "element" );

      Cell cell = element as Cell;

      if( cell != null )
        return this.ValidateCell( cell, displayErrors );

      return this.ValidateRow( element as Row, displayErrors, recursive, null );
    }

    private bool ValidateRows( IEnumerable rows, bool displayErrors, bool recursive, Type excludedType )
    {
      bool valid = true;

      foreach( Row row in rows )
        valid &= this.ValidateRow( row, displayErrors, recursive, excludedType );

      return valid;
    }

    private bool ValidateRow( Row row, bool displayErrors, bool recursive, Type excludedType )
    {
      CellRow cellRow = row as CellRow;

      if( ( cellRow == null ) || ValidationProvider.IsExcluded( row, excludedType ) )
        return true;

      bool valid = true;

      foreach( Cell cell in cellRow.Cells )
      {
        if( !ValidationProvider.IsExcluded( cell, excludedType ) )
          valid &= this.ValidateCell( cell, displayErrors );
      }

      DataRow dataRow = row as DataRow;

      if( recursive && ( dataRow != null ) )
      {
        foreach( DetailGrid detailGrid in dataRow.DetailGrids )
        {
          valid &= this.ValidateRows( detailGrid.HeaderRows, displayErrors, true, excludedType );
          valid &= this.ValidateRows( detailGrid.DataRows, displayErrors, true, excludedType );
          valid &= this.ValidateRows( detailGrid.FooterRows, displayErrors, true, excludedType );
        }
      }

      return valid;
    }

    private bool ValidateCell( Cell cell, bool displayErrors )
    {
      ValidationExpression expression = this.GetExpression( cell );

      if( expression == null )
        return true;

      string errorText;
      bool valid = expression.Evaluate( cell, cell.Value, out errorText );

      if( displayErrors )
        cell.ErrorDescription = errorText;

      return valid;
    }

    private bool ValidateControl( Control control, ValidationExpression expression, bool displayErrors )
    {
      string errorText;
      bool valid = expression.Evaluate( control, control.Text, out errorText );

      if( displayErrors )
        m_errorProvider.SetError( control, errorText );

      return valid;
    }

    private static bool IsExcluded( object target, Type excludedType )
    {
      return ( excludedType != null ) && excludedType.IsInstanceOfType( target );
    }

    #endregion

    #region OnLeave

    private void OnControlLeave( object sender, EventArgs e )
    {
      Control control = ( Control )sender;
      ValidationExpression expression;

      if( m_expressions.TryGetValue( control, out expression ) && ( expression.ValidationLevel == ValidationLevel.OnLeave ) )
        this.ValidateControl( control, expression, true );
    }

    private void OnCellEditLeft( object sender, EditLeftEventArgs e )
    {
      Cell cell = sender as Cell;
      ValidationExpression expression = ( cell == null ) ? null : this.GetExpression( cell );

      if( ( expression != null ) && ( expression.ValidationLevel == ValidationLevel.OnLeave ) )
        this.ValidateCell( cell, true );
    }

    #endregion

    #region ISupportInitialize

    // Nothing is deferred: expressions and the icon take effect when set.
    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    #endregion

    protected override void Dispose( bool disposing )
    {
      if( disposing )
        m_errorProvider.Dispose();

      base.Dispose( disposing );
    }

    /// <summary>
    /// Keys compared by reference: grid elements and controls are told apart by identity.
    /// </summary>
    private sealed class ReferenceComparer : IEqualityComparer<object>
    {
      bool IEqualityComparer<object>.Equals( object x, object y )
      {
        return object.ReferenceEquals( x, y );
      }

      int IEqualityComparer<object>.GetHashCode( object obj )
      {
        return RuntimeHelpers.GetHashCode( obj );
      }
    }

    private readonly ErrorProvider m_errorProvider = new ErrorProvider();
    private readonly Dictionary<object, ValidationExpression> m_expressions = new Dictionary<object, ValidationExpression>( new ReferenceComparer() );
  }
}
