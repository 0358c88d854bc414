/*
 * Adds a design-time verb to a visual grid element style that inserts a data row style. Reading
 * Editor searches every grid control registered in AllEditors for the one whose data row template
 * styles contain this component. It then returns that grid's editor, and the verb handler passes
 * the style to it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Xceed.Grid.Design
{
    internal class VisualGridElementStyleDesigner : ComponentDesigner
    {
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // A fresh collection is built on each read, so the verb list is never cached.
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                verbs.AddRange( new DesignerVerb[] 
                {
                    new DesignerVerb( "Insert data row style", new EventHandler( StyleDesigner_InsertStyle ) )
                } );
                return verbs;
            }
        }

        GridControlEditor Editor
        {
            get
            {
                GridControl control = null;

                // The loop stops at the first grid holding this style, so only that grid's editor
                // is used.
                foreach( GridControl c in AllEditors.Editors.Keys )
                {
                    if( c.DataRowTemplateStyles.Contains( ( VisualGridElementStyle )this.Component ) )
                    {
                        control = c;
                        break;
                    }
                }

                if( control == null )
                    throw new Exception( "Internal error in the grid designer. (70)" );

                // The as cast yields null when the registered editor is not a GridControlEditor.
                return AllEditors.Editors[ control ] as GridControlEditor;
            }
        }

        private void StyleDesigner_InsertStyle( object sender, EventArgs e )
        {
            this.Editor.InsertDataRowStyle( ( VisualGridElementStyle )this.Component );
        }
    }
}
