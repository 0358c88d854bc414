/*
 * Designer code serializer for TabbedMdiManager. It runs the standard serialization for the
 * component, then appends a comment header with the component's name and a call that passes the
 * designed root object to the manager's SubscribeToHostForm. Deserialization is handed entirely to
 * the base type's serializer.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.CodeDom;

namespace Xceed.DockingWindows
{
	internal class TabbedMdiManagerSerializer : CodeDomSerializer
	{
		const string c_subscribeMethodName = @"SubscribeToHostForm";

		public override object Serialize( IDesignerSerializationManager manager, object value )
		{
			// The serializer is looked up for DockLayoutManager's base type, so the usual
			// statements for the component come from that serializer.
			CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer( typeof(Xceed.DockingWindows.DockLayoutManager).BaseType, typeof(CodeDomSerializer) ); 
			CodeStatementCollection statements = serializer.Serialize( manager, value ) as CodeStatementCollection;

			// If the base result is not a statement collection, null is returned and nothing is
			// appended.
			if( statements != null)
			{
				Xceed.DockingWindows.TabbedMdi.TabbedMdiManager tabbedMdiManager = value as Xceed.DockingWindows.TabbedMdi.TabbedMdiManager;
				if(tabbedMdiManager == null)
				{
					throw new ApplicationException("An unexpected error occurred in the code serializer for the TabbedMdiManager: the object being serialized is not a TabbedMdiManager instance."); 
				}

				// The empty, name and empty comment lines form a three-line header above the call
				// in the generated code.
				statements.Add(new CodeCommentStatement(String.Empty));
				statements.Add(new CodeCommentStatement( manager.GetName( tabbedMdiManager )) );
				statements.Add(new CodeCommentStatement(String.Empty));

				CodeExpression tabbedMdiManagerExpr = SerializeToExpression( manager, tabbedMdiManager ); 

				// TabbedMdiManager.SubscribeToHostForm( this )
				CodeExpression form = new CodeThisReferenceExpression(); 
				// Emits manager.SubscribeToHostForm(this), where this is the instance of the class
				// being designed.
				statements.Add( new CodeMethodInvokeExpression( tabbedMdiManagerExpr, c_subscribeMethodName, new CodeExpression[] { form } ) );
			}

			return statements;
		}

		public override object Deserialize( IDesignerSerializationManager manager, object codeObject)
		{
			CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer( typeof(Xceed.DockingWindows.TabbedMdi.TabbedMdiManager).BaseType, typeof(CodeDomSerializer) ); 

			// The as cast yields null when the base serializer produces anything other than a
			// TabbedMdiManager.
			return serializer.Deserialize( manager, codeObject ) as Xceed.DockingWindows.TabbedMdi.TabbedMdiManager; 
		}
	}
}
