/*
 * Exposes the column manager row to UI Automation as a non-content Header element with the fixed
 * automation id "ColumnManagerRow"; everything else comes from `RowAutomationPeer`.
 */
using System.Diagnostics.CodeAnalysis;

namespace Xceed.Wpf.DataGrid.Automation
{
	public class ColumnManagerRowAutomationPeer : RowAutomationPeer
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnManagerRowAutomationPeer"/> class.
		/// </summary>
		public ColumnManagerRowAutomationPeer( ColumnManagerRow owner )
			: base( owner )
		{
		}

		#endregion

		#region DataGridAutomationPeerBase Overrides

		protected override bool IsContentElementOverride()
		{
			return false;
		}

		protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeOverride()
		{
			return System.Windows.Automation.Peers.AutomationControlType.Header;
		}

		protected override string GetAutomationIdOverride()
		{
			// Every instance reports this same constant id.
			return "ColumnManagerRow";
		}

		#endregion
	}
}
