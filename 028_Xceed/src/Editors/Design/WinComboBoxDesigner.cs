/*
 * Designer for WinComboBox. Its "Set items..." verb opens an ItemsSelector dialog, and on OK it
 * wraps the dialog's changes in change notifications for Columns and Items. Initialize subscribes
 * to the component change service. When DataSource or DataMember is about to change on this combo,
 * its columns and the drop-down grid's columns are cleared. After the change, the combo's columns
 * are rebuilt from the drop-down grid. New combos get a freshly created drop-down button and one
 * string column. The designer also serves as its own IWindowsFormsEditorService, which shows
 * dialogs modally. It clears DropDownButton when that button component is removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using Xceed.Grid;
using Xceed.Grid.Collections;

namespace Xceed.Editors.Design
{
	/// <summary>
	/// Summary description for WinComboBoxDesigner.
	/// </summary>
	internal class WinComboBoxDesigner : WinTextBoxDesigner, System.IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
	{
		public override DesignerVerbCollection Verbs
		{
			get
			{
				DesignerVerbCollection verbs = base.Verbs;
				WinComboBox comboBox = (WinComboBox)this.Component;

				// Inserting at Count - 1 places "Set items..." just before the last base verb;
				// with three base verbs it goes at index 2.
				verbs.Insert( verbs.Count - 1, new DesignerVerb( "Set items...", new EventHandler( this.WinComboBoxDesigner_SetupItems ) ) );
				return verbs;
			}
		}

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);

			// Add component chage service
			IComponentChangeService changeService = (IComponentChangeService)this.Component.Site.GetService(typeof(IComponentChangeService));
						
			// Without a change service none of the three handlers is attached, so column syncing
			// and drop-down button cleanup never run.
			if (null != changeService)
			{
				changeService.ComponentChanged += new ComponentChangedEventHandler(ChangeService_ComponentChanged);
				changeService.ComponentChanging += new ComponentChangingEventHandler(ChangeService_ComponentChanging);
				changeService.ComponentRemoving += new ComponentEventHandler(m_changeService_ComponentRemoving);
			}
		}

		private void ChangeService_ComponentChanging(object sender, ComponentChangingEventArgs e)
		{
			WinComboBox combo = e.Component as WinComboBox;

			// The service raises events for every component in the designer, so only this
			// designer's own combo is handled, and notifications with no member are skipped.
			if( (this.Component == combo) && (combo != null) && (e.Member != null) )
			{
				if(e.Member.Name == "DataSource" || e.Member.Name == "DataMember")
				{
					try
					{
						// The try/finally ensures EndInit always follows BeginInit, even if a
						// clear throws.
						combo.BeginInit();
						combo.Columns.Clear();
						combo.DropDownControl.Columns.Clear();
					}
					finally
					{
						combo.EndInit();
					}
				}
			}
		}

		private void ChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			WinComboBox combo = e.Component as WinComboBox;

			if( (this.Component == combo) && (combo != null) && (e.Member != null) )
			{
				if(e.Member.Name == "DataSource" || e.Member.Name == "DataMember")
				{
					try
					{
						combo.BeginInit();
						// A null new source leaves the columns empty, as cleared in the Changing
						// handler; otherwise each drop-down grid column present at this point is
						// copied by field name and data type.
						if(e.NewValue != null)
						{
							ColumnList columns = (combo.DropDownControl).Columns;
			
							foreach(Column col in columns)
							{
								combo.Columns.Add(new ColumnInfo(col.FieldName, col.DataType));
							}
						}
					}
					finally
					{
						combo.EndInit();
					}
				}
			}
		}

		private void WinComboBoxDesigner_About(object sender, System.EventArgs e)
		{
		
		}

		public override void OnSetComponentDefaults()
		{
			WinComboBox combo = (WinComboBox)this.Component;
			
			// Any existing drop-down button is taken out of SideButtons, so only the newly created
			// button ends up listed there.
			if (null != combo.DropDownButton)
			{
				WinButtonCollection sideButtons = (combo.SideButtons);
				if (sideButtons.Contains(combo.DropDownButton))
					sideButtons.Remove(combo.DropDownButton);
			}
			IDesignerHost designerHost = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));

			string name = this.CreateComponentName("DropDownButton", true);

			// Created through the designer host, so the button is a sited component of the design
			// surface.
			WinButton ddButton = designerHost.CreateComponent( 
				typeof( Xceed.Editors.WinButton ), name ) as Xceed.Editors.WinButton;

			
			combo.SetDropDownButtonDefaults(ddButton);

			combo.SideButtons.Add(ddButton);

			combo.DropDownButton = ddButton;

			ColumnInfo columnInfo = new ColumnInfo("Column1", typeof(string));
			combo.Columns.Add(columnInfo);
		}

		private void WinComboBoxDesigner_SetupItems(object sender, System.EventArgs e)
		{
			// The verb does nothing when the designer has no control.
			if (null != this.Control)
			{
				WinComboBox combo = (WinComboBox)this.Component;
				ItemsSelector itemsSelector = new ItemsSelector(this, combo);

				itemsSelector.ShowDialog();
				if( DialogResult.OK == itemsSelector.DialogResult )
				{
					// On va chercher le service qui fera les OnComponentChanging et OnComponentChanged
					IComponentChangeService changeService = (IComponentChangeService)this.GetService( typeof(IComponentChangeService) );
					// Columns and Items are both announced as changing before GetChoices writes to
					// the combo, and as changed afterwards, with null old and new values; none of
					// this happens unless the dialog returns OK.
					MemberDescriptor descriptor = TypeDescriptor.GetProperties(combo)["Columns"];
					
					// On avertit ce service
					changeService.OnComponentChanging(
						combo, descriptor);

					// Pour les items, mm circus
					MemberDescriptor itemsDescriptor = TypeDescriptor.GetProperties(combo)["Items"];
										
					// On avertit ce service
					changeService.OnComponentChanging(
						combo, itemsDescriptor);


					// Faire le travail de modif ici
					itemsSelector.GetChoices(combo);


					// On infirme le service que la mdoif est faite
					changeService.OnComponentChanged(combo,descriptor, null, null);
					changeService.OnComponentChanged(combo,itemsDescriptor, null, null);

				}
			}
		}

		/// <summary>
		/// Requests for IWindowsFormsEditorService are answered with this designer; every other
		/// service type goes to the base.
		/// </summary>
		object IServiceProvider.GetService( Type serviceType )
		{
			if( serviceType == typeof( System.Windows.Forms.Design.IWindowsFormsEditorService ) )
				return this;
			return base.GetService( serviceType );
		}

		#region IWindowsFormsEditorService Members

		/// <summary>
		/// Drop-down requests are ignored; of this service's members, only ShowDialog does
		/// anything.
		/// </summary>
		public void DropDownControl(Control control)
		{
		
		}

		public void CloseDropDown()
		{
			
		}

		public DialogResult ShowDialog(Form dialog)
		{
			return dialog.ShowDialog();
		}

		#endregion

		private void m_changeService_ComponentRemoving(Object sender,ComponentEventArgs e)
		{
			WinComboBox wcb = this.Component as WinComboBox;

			// The property is set to null through its property descriptor, not by direct
			// assignment, and only when the removed component is this combo's current drop-down
			// button.
			if( wcb != null && e.Component.Equals( wcb.DropDownButton ) )
			{
				TypeDescriptor.GetProperties( wcb )[ "DropDownButton" ].SetValue( wcb, null );
			}
		}
	}
}
