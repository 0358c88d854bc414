/*
 * Flashes a control's background: it switches to the flash color at once, and a one-shot timer
 * restores the original color on the control's thread after the delay.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Xceed.Grid.Editors
{
	internal class FlashTimer
	{
		static public System.Threading.Timer FlashControl( Control control, Color original, Color flashing, int dueTime )
		{
			control.BackColor = flashing;
			// Update repaints now so the flash is visible before the timer starts.
			control.Update();

			// An infinite period makes the timer fire only once, after dueTime milliseconds.
			return new System.Threading.Timer( new TimerCallback( FlashTimer.OnTimer ), new FlashTimerData( control, original, flashing ), dueTime, Timeout.Infinite );
		}

		static protected void OnTimer( object data )
		{
			FlashTimerData timerData = ( FlashTimerData )data;

			if( timerData.Control.InvokeRequired )
			{
				// Timer callbacks run on a thread-pool thread, so this re-posts itself to the
				// control's thread before touching BackColor.
				timerData.Control.BeginInvoke( new TimerCallback( FlashTimer.OnTimer ), new object[] { data } );
				return;
			}

			// Restores only while the flash color still shows, so a color set by other code
			// meanwhile is kept.
			if( timerData.Control.BackColor == timerData.FlashingColor )
			{
				timerData.Control.BackColor = timerData.OriginalColor;
				timerData.Control.Update();
			}
		}
	}

	internal class FlashTimerData
	{
		public FlashTimerData( Control control, Color original, Color flashing )
		{
			m_control = control;
			m_originalColor = original;
			m_flashingColor = flashing;
		}

		public Control Control
		{
			get
			{
				return m_control;
			}
		}

		public Color OriginalColor
		{
			get
			{
				return m_originalColor;
			}
		}


		public Color FlashingColor
		{
			get
			{
				return m_flashingColor;
			}
		}

		private Control m_control = null;
		private Color m_originalColor = Color.Transparent;
		private Color m_flashingColor = Color.Transparent;
	}
}
