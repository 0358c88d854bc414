/*
 * Watches mouse messages through a Win32Hook and, on button-down messages, may close the owner's
 * drop-down by setting DroppedDown to false. For each message it resolves the form behind the
 * window under the cursor: the control itself, its native parent, or its FindForm result. It then
 * compares that form with the drop-down's form and its owner chain. IsChildDropDown treats any
 * ResizableFloatingWindow, or a form owned through a chain that leads to the drop-down's form, as
 * part of the drop-down.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.UI;


namespace Xceed.Editors.Win32
{
    internal class MouseHook : Win32Hook
    {
        #region INTERNAL STRUCTS

        internal struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// The field layout must match the native structure that lparam points to, since
        /// PtrToStructure reads it field by field.
        /// </summary>
        internal struct MOUSEHOOKSTRUCT
        {
            public POINT pt;
            public System.IntPtr hwnd;

            public uint wHitTestCode;
            public ulong dwExtraInfo;
        }

        #endregion

        #region DLLIMPORTS

        [DllImport( "user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto )]
        private static extern System.IntPtr GetParent( System.IntPtr hWnd );

        #endregion

        /// <summary>
        /// Selects the mouse hook type for the base Win32Hook.
        /// </summary>
        public MouseHook( Control owner ) : base( owner )
        {
            this.HookID = Win32Hook.HookType.Mouse;
        }

        /// <summary>
        /// For a mouse hook, wparam carries the mouse message identifier and lparam points to the
        /// hook structure. The method always ends by returning base.Hook's result, whether or not
        /// the drop-down was closed.
        /// </summary>
        protected override bool Hook( int code, System.IntPtr wparam, System.IntPtr lparam )
        {
            MouseHook.MOUSEHOOKSTRUCT cs =
               ( ( MouseHook.MOUSEHOOKSTRUCT )Marshal.PtrToStructure( lparam,
                  typeof( MouseHook.MOUSEHOOKSTRUCT ) ) );

            // Control.FromHandle returns null for windows that have no managed control, so
            // ctlUIWnd and formUIWnd may both stay null.
            Control ctlUIWnd = Control.FromHandle( cs.hwnd );
            Form formUIWnd = ctlUIWnd as Form;

            // The window under the cursor may be a child control; its native parent is tried as
            // the form next.
            if( formUIWnd == null )
            {
                Control UIWndParent = Control.FromHandle( MouseHook.GetParent( cs.hwnd ) );

                if( UIWndParent != null )
                    formUIWnd = UIWndParent as Form;
            }

            if( formUIWnd == null )
            {
                if( ctlUIWnd != null )
                    formUIWnd = ctlUIWnd.FindForm();
            }

            // No drop-down state is touched once the owner is gone or disposed.
            if( this.Owner != null && !this.Owner.IsDisposed )
            {
                ISupportDropDown isp = this.Owner as ISupportDropDown;
                Control ctlSrcWnd = isp as Control;

                switch( ( int )wparam )
                {
                    case Win32Constants.WM_NCLBUTTONDOWN:
                    case Win32Constants.WM_LBUTTONDOWN:
                    case Win32Constants.WM_RBUTTONDOWN:
                    case Win32Constants.WM_NCMBUTTONDOWN:
                    case Win32Constants.WM_NCRBUTTONDOWN:
                    case Win32Constants.WM_MBUTTONDOWN:
                        {
                            if( isp != null )
                            {
                                if( ctlUIWnd != null )
                                {
                                    // A press on the owner control itself or on any of its
                                    // descendants leaves the drop-down open.
                                    if( ( ctlSrcWnd != ctlUIWnd && ( !ctlSrcWnd.Contains( ctlUIWnd ) ) ) )
                                    {
                                        Form dropDownForm = ctlSrcWnd.FindForm();

                                        if( formUIWnd == null || dropDownForm == formUIWnd || !MouseHook.IsChildDropDown( ctlSrcWnd.FindForm(), formUIWnd ) )
                                            isp.DroppedDown = false;
                                    }
                                }
                                else
                                {
                                    // When no managed control is under the cursor, the comparison
                                    // works from the parent-derived form only, and a null form
                                    // always closes the drop-down.
                                    Form dropDownForm = ctlSrcWnd.FindForm();

                                    if( formUIWnd == null || dropDownForm != formUIWnd || !MouseHook.IsChildDropDown( ctlSrcWnd.FindForm(), formUIWnd ) )
                                        isp.DroppedDown = false;
                                }
                            }
                        }
                        break;
                }
            }

            return base.Hook( code, wparam, lparam );
        }

        #region PRIVATES STATICS

        /// <summary>
        /// Walks child's Owner chain recursively. It is true as soon as a form equals owner or is a
        /// ResizableFloatingWindow, and false when the chain ends at null. Example: child F owned
        /// by G, with G owned by owner, returns true on the third call.
        /// </summary>
        private static bool IsChildDropDown( Form owner, Form child )
        {
            if( child == null )
                return false;

            if( child == owner || child is ResizableFloatingWindow )
                return true;

            return MouseHook.IsChildDropDown( owner, child.Owner );
        }

        #endregion
    }
}
