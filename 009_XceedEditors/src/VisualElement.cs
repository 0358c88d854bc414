/*
 * Provides a base for items drawn inside a WinCalendar control, with appearance properties,
 * bounds, coordinate conversion, painting and event raising. Appearance values are kept in a
 * sparse property table: a getter returns the stored value or a virtual default, and a setter
 * stores the value, repaints the element and raises the matching change event. Event handlers are
 * kept in an EventHandlerTable under per-event key objects, and the On methods fire them through
 * RaiseEvent with the element as sender. Both tables are created on first use, so an element with
 * only defaults and no subscribers holds neither. Coordinates are relative to the element: Bounds
 * places it in the parent control, and the conversion methods add or subtract Bounds.Location.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.Utils.Collections;
using Xceed.Utils.Drawing;
using ImageStyle = Xceed.UI.ImageStyle;

namespace Xceed.Editors
{
    /// <summary>
    /// Marks Click as the default event, so a designer that honours DefaultEventAttribute opens the
    /// Click handler for this type.
    /// </summary>
    [DefaultEvent("Click")]
    internal abstract class VisualElement
    {
        /// <summary>
        /// The WinCalendar that hosts the element; the invalidation and coordinate methods do
        /// nothing, fall back, or throw when it is null.
        /// </summary>
        private WinCalendar parentControl;
        /// <summary>
        /// Lazily created handler table, filled through Events and read by RaiseEvent; null until a
        /// handler is added.
        /// </summary>
        private EventHandlerTable m_events;
        /// <summary>
        /// Lazily created property table; null while every property is at its default, and reset to
        /// null by RemovePropertyValue once its last entry goes.
        /// </summary>
        private LightHashtable m_properties;
        /// <summary>
        /// Element rectangle in the parent control's client coordinates; it stays Rectangle.Empty
        /// until Bounds is set.
        /// </summary>
        private Rectangle m_bounds = Rectangle.Empty;

        /// <summary>
        /// Only stores the parent; no property or event table is allocated here.
        /// </summary>
        protected VisualElement(WinCalendar parentControl)
        {
            ParentControl = parentControl;
        }

        #region Font

        [Description("The font of the grid element.")]
        [Category("Appearance")]
        [Localizable(true)]
        public Font Font
        {
            get
            {
                // A null result means no font has been stored, so the virtual default is used
                // instead.
                object value = GetPropertyValue(FontPropertyKey);
                if (value != null)
                    return (Font)value;
                return DefaultFont;
            }
            set
            {
                if (value == null)
                {
                    // Assigning null clears the stored font, so the getter falls back to
                    // DefaultFont again.
                    ResetFont();
                    return;
                }
                // Assigning the stored font again returns early, with no repaint or event. When
                // nothing is stored the comparison is against null and fails, so even a font equal
                // to the default gets stored and then counts as explicitly set.
                if (value.Equals(GetPropertyValue(FontPropertyKey)))
                    return;
                Properties[FontPropertyKey] = value;
                // Repaints the element's area before listeners hear of the change.
                Invalidate();
                OnFontChanged(EventArgs.Empty);
            }
        }

        protected virtual Font DefaultFont
        {
            // Uses the Windows Forms system default font, not the parent control's font.
            get { return Control.DefaultFont; }
        }

        /// <summary>
        /// Raises FontChanged only when a stored font was actually removed; resetting an unset font
        /// is silent.
        /// </summary>
        public void ResetFont()
        {
            if (IsPropertyDefined(FontPropertyKey))
            {
                RemovePropertyValue(FontPropertyKey);
                Invalidate();
                OnFontChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Designer hook: the font is serialized only while one is explicitly stored, whatever its
        /// value.
        /// </summary>
        internal bool ShouldSerializeFont()
        {
            return IsPropertyDefined(FontPropertyKey);
        }

        [Description("Raised when the value of the Font property is changed")]
        [Category("Property Changed")]
        public event EventHandler FontChanged
        {
            // Handlers are stored in the shared table under a key object owned by this class, so
            // no per-event field is needed.
            add { Events.AddHandler(FontChangedEventKey, value); }
            remove { Events.RemoveHandler(FontChangedEventKey, value); }
        }

        /// <summary>
        /// Derived classes can override to react before or instead of raising the event; skipping
        /// the base call suppresses the event.
        /// </summary>
        protected virtual void OnFontChanged(EventArgs e)
        {
            RaiseEvent(FontChangedEventKey, e);
        }

        #endregion

        #region ForeColor

        [Description("The foreground color of the grid element.")]
        [Category("Appearance")]
        public Color ForeColor
        {
            get
            {
                object value = GetPropertyValue(ForeColorPropertyKey);
                if (value != null)
                    return (Color)value;
                return DefaultForeColor;
            }
            set
            {
                // Color.Empty serves as the reset value, so assigning it restores DefaultForeColor
                // rather than storing an empty color.
                if (value.IsEmpty)
                {
                    ResetForeColor();
                    return;
                }
                // The colour is boxed and compared with the stored boxed Color by value; a named
                // colour and an equal ARGB colour do not compare equal under Color.Equals.
                if (value.Equals(GetPropertyValue(ForeColorPropertyKey)))
                    return;
                Properties[ForeColorPropertyKey] = value;
                Invalidate();
                OnForeColorChanged(EventArgs.Empty);
            }
        }

        protected virtual Color DefaultForeColor
        {
            // Falls back to the Windows Forms system default fore colour.
            get { return Control.DefaultForeColor; }
        }

        public void ResetForeColor()
        {
            // Removing and notifying happen only when a colour was stored, so a repeated reset
            // causes no repaint.
            if (IsPropertyDefined(ForeColorPropertyKey))
            {
                RemovePropertyValue(ForeColorPropertyKey);
                Invalidate();
                OnForeColorChanged(EventArgs.Empty);
            }
        }

        internal bool ShouldSerializeForeColor()
        {
            return IsPropertyDefined(ForeColorPropertyKey);
        }

        [Description("Raised when the value of the ForeColor property is changed")]
        [Category("Property Changed")]
        public event EventHandler ForeColorChanged
        {
            add { Events.AddHandler(ForeColorChangedEventKey, value); }
            remove { Events.RemoveHandler(ForeColorChangedEventKey, value); }
        }

        protected virtual void OnForeColorChanged(EventArgs e)
        {
            RaiseEvent(ForeColorChangedEventKey, e);
        }

        #endregion

        #region BackColor

        [Description("The background color of the grid element.")]
        [Category("Appearance")]
        public Color BackColor
        {
            get
            {
                object value = GetPropertyValue(BackColorPropertyKey);
                if (value != null)
                    return (Color)value;
                return DefaultBackColor;
            }
            set
            {
                // As with ForeColor, Color.Empty resets the property instead of being stored.
                if (value.IsEmpty)
                {
                    ResetBackColor();
                    return;
                }
                if (value.Equals(GetPropertyValue(BackColorPropertyKey)))
                    return;
                Properties[BackColorPropertyKey] = value;
                Invalidate();
                OnBackColorChanged(EventArgs.Empty);
            }
        }

        protected virtual Color DefaultBackColor
        {
            // The default follows the parent control's BackColor, so an element with no colour of
            // its own takes on the parent's colour when painted.
            get { return ((Control)ParentControl).BackColor; }
        }

        public void ResetBackColor()
        {
            // After removal the getter again returns the parent's colour.
            if (IsPropertyDefined(BackColorPropertyKey))
            {
                RemovePropertyValue(BackColorPropertyKey);
                Invalidate();
                OnBackColorChanged(EventArgs.Empty);
            }
        }

        internal bool ShouldSerializeBackColor()
        {
            return IsPropertyDefined(BackColorPropertyKey);
        }

        [Description("Raised when the value of the BackColor property is changed")]
        [Category("Property Changed")]
        public event EventHandler BackColorChanged
        {
            add { Events.AddHandler(BackColorChangedEventKey, value); }
            remove { Events.RemoveHandler(BackColorChangedEventKey, value); }
        }

        protected virtual void OnBackColorChanged(EventArgs e)
        {
            RaiseEvent(BackColorChangedEventKey, e);
        }

        #endregion

        #region BackgroundImage

        public Image BackgroundImage
        {
            get
            {
                // Existence is checked with IsPropertyDefined before reading, so a stored entry is
                // told apart from an absent one.
                if (IsPropertyDefined(BackgroundImagePropertyKey))
                    return (Image)GetPropertyValue(BackgroundImagePropertyKey);
                return DefaultBackgroundImage;
            }
            set
            {
                // Null clears the image, falling back to DefaultBackgroundImage.
                if (value == null)
                {
                    ResetBackgroundImage();
                    return;
                }
                // Images are compared by reference, so assigning a different Image instance with
                // the same pixels still stores it, repaints and raises the event.
                if (IsPropertyDefined(BackgroundImagePropertyKey) && GetPropertyValue(BackgroundImagePropertyKey) == (object)value)
                    return;
                Properties[BackgroundImagePropertyKey] = value;
                Invalidate();
                OnBackgroundImageChanged(EventArgs.Empty);
            }
        }

        protected virtual Image DefaultBackgroundImage
        {
            // No image by default; derived elements can override to supply one.
            get { return null; }
        }

        public void ResetBackgroundImage()
        {
            if (IsPropertyDefined(BackgroundImagePropertyKey))
            {
                RemovePropertyValue(BackgroundImagePropertyKey);
                Invalidate();
                OnBackgroundImageChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeBackgroundImage()
        {
            return IsPropertyDefined(BackgroundImagePropertyKey);
        }

        [Description("Raised when the value of the BackgroundImage property is changed.")]
        [Category("Property Changed")]
        public event EventHandler BackgroundImageChanged
        {
            add { Events.AddHandler(BackgroundImageChangedEventKey, value); }
            remove { Events.RemoveHandler(BackgroundImageChangedEventKey, value); }
        }

        protected virtual void OnBackgroundImageChanged(EventArgs e)
        {
            RaiseEvent(BackgroundImageChangedEventKey, e);
        }

        #endregion

        #region BackgroundImageAlignment

        [Description("The alignment of the  element's background image.")]
        [Category("Appearance")]
        [Localizable(true)]
        public ContentAlignment BackgroundImageAlignment
        {
            get
            {
                object value = GetPropertyValue(BackgroundImageAlignmentPropertyKey);
                if (value != null)
                    return (ContentAlignment)value;
                return DefaultBackgroundImageAlignment;
            }
            set
            {
                // An enum value of -1 acts as the reset value here, restoring the default
                // alignment instead of being stored.
                if ((int)value == -1)
                {
                    ResetBackgroundImageAlignment();
                    return;
                }
                // The boxed enum is compared with the stored one; when nothing is stored the
                // comparison is against null and the value is stored.
                if (value.Equals(GetPropertyValue(BackgroundImageAlignmentPropertyKey)))
                    return;
                Properties[BackgroundImageAlignmentPropertyKey] = value;
                Invalidate();
                OnBackgroundImageAlignmentChanged(EventArgs.Empty);
            }
        }

        protected virtual ContentAlignment DefaultBackgroundImageAlignment
        {
            // Centres the image unless a derived element chooses otherwise.
            get { return ContentAlignment.MiddleCenter; }
        }

        public void ResetBackgroundImageAlignment()
        {
            if (IsPropertyDefined(BackgroundImageAlignmentPropertyKey))
            {
                RemovePropertyValue(BackgroundImageAlignmentPropertyKey);
                Invalidate();
                OnBackgroundImageAlignmentChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeBackgroundImageAlignment()
        {
            return IsPropertyDefined(BackgroundImageAlignmentPropertyKey);
        }

        [Description("Raised when the value of the BackgroundImageAlignment property is changed.")]
        [Category("Property Changed")]
        public event EventHandler BackgroundImageAlignmentChanged
        {
            add { Events.AddHandler(BackgroundImageAlignmentChangedEventKey, value); }
            remove { Events.RemoveHandler(BackgroundImageAlignmentChangedEventKey, value); }
        }

        protected virtual void OnBackgroundImageAlignmentChanged(EventArgs e)
        {
            RaiseEvent(BackgroundImageAlignmentChangedEventKey, e);
        }

        #endregion

        #region BackgroundImageStyle

        [Description("The style of the  element's background image.")]
        [Category("Appearance")]
        [Localizable(true)]
        public ImageStyle BackgroundImageStyle
        {
            get
            {
                object value = GetPropertyValue(BackgroundImageStylePropertyKey);
                if (value != null)
                    return (ImageStyle)value;
                return DefaultBackgroundImageStyle;
            }
            set
            {
                // As with alignment, -1 cast to ImageStyle acts as the reset value.
                if ((int)value == -1)
                {
                    ResetBackgroundImageStyle();
                    return;
                }
                if (value.Equals(GetPropertyValue(BackgroundImageStylePropertyKey)))
                    return;
                Properties[BackgroundImageStylePropertyKey] = value;
                Invalidate();
                OnBackgroundImageStyleChanged(EventArgs.Empty);
            }
        }

        protected virtual ImageStyle DefaultBackgroundImageStyle
        {
            // Tiles the image by default; PaintBackground passes this style to DrawTool.DrawImage.
            get { return ImageStyle.Tile; }
        }

        public void ResetBackgroundImageStyle()
        {
            if (IsPropertyDefined(BackgroundImageStylePropertyKey))
            {
                RemovePropertyValue(BackgroundImageStylePropertyKey);
                Invalidate();
                OnBackgroundImageStyleChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeBackgroundImageStyle()
        {
            return IsPropertyDefined(BackgroundImageStylePropertyKey);
        }

        [Description("Raised when the value of the BackgroundImageStyle property is changed.")]
        [Category("Property Changed")]
        public event EventHandler BackgroundImageStyleChanged
        {
            add { Events.AddHandler(BackgroundImageStyleChangedEventKey, value); }
            remove { Events.RemoveHandler(BackgroundImageStyleChangedEventKey, value); }
        }

        protected virtual void OnBackgroundImageStyleChanged(EventArgs e)
        {
            RaiseEvent(BackgroundImageStyleChangedEventKey, e);
        }

        #endregion

        #region Bounds and parent

        [Browsable(false)]
        public Rectangle Bounds
        {
            get { return m_bounds; }
            // Moving or resizing invalidates the whole parent control, not just the new rectangle,
            // so the area the element used to cover is repainted too.
            set
            {
                // Setting identical bounds does nothing, so repeated layout passes cause no
                // repaint.
                if (!m_bounds.Equals(value))
                {
                    m_bounds = value;
                    // Without a parent the new bounds are only stored.
                    if ((object)ParentControl != null)
                        ((Control)ParentControl).Invalidate();
                }
            }
        }

        public WinCalendar ParentControl
        {
            get { return parentControl; }
            // Plain assignment: changing the parent neither invalidates the old nor the new
            // parent.
            set { parentControl = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle ClientRectangle
        {
            // The element's own coordinate space: origin (0,0) and the size of Bounds. With Bounds
            // (100,40,50,20) this gives (0,0,50,20).
            get { return new Rectangle(Point.Empty, Bounds.Size); }
        }

        #endregion

        #region AllowDrop

        [Description("Indicates whether the grid element can accept data that the user drags onto it.")]
        [Category("Behavior")]
        public bool AllowDrop
        {
            get
            {
                object value = GetPropertyValue(AllowDropPropertyKey);
                if (value != null)
                    return (bool)value;
                return DefaultAllowDrop;
            }
            set
            {
                // There is no reset value in this setter: assigning false while nothing is stored
                // still stores false, so the property then counts as explicitly set.
                if (value.Equals(GetPropertyValue(AllowDropPropertyKey)))
                    return;
                // No Invalidate here, since this value is not used when painting.
                Properties[AllowDropPropertyKey] = value;
                // Raised directly, with no repaint step, unlike the appearance properties.
                OnAllowDropChanged(EventArgs.Empty);
            }
        }

        protected virtual bool DefaultAllowDrop
        {
            // Elements do not accept drops unless a value is stored or a derived class overrides
            // this.
            get { return false; }
        }

        public void ResetAllowDrop()
        {
            // Resetting raises AllowDropChanged only if a value had been stored.
            if (IsPropertyDefined(AllowDropPropertyKey))
            {
                RemovePropertyValue(AllowDropPropertyKey);
                OnAllowDropChanged(EventArgs.Empty);
            }
        }

        private bool ShouldSerializeAllowDrop()
        {
            return IsPropertyDefined(AllowDropPropertyKey);
        }

        [Description("Raised when the value of the AllowDrop property is changed.")]
        [Category("Property Changed")]
        public event EventHandler AllowDropChanged
        {
            add { Events.AddHandler(AllowDropChangedEventKey, value); }
            remove { Events.RemoveHandler(AllowDropChangedEventKey, value); }
        }

        protected virtual void OnAllowDropChanged(EventArgs e)
        {
            RaiseEvent(AllowDropChangedEventKey, e);
        }

        #endregion

        #region Events

        [Description("Raised when a drag-and-drop operation is completed.")]
        [Category("Drag Drop")]
        public event DragEventHandler DragDrop
        {
            // Each event below only registers handlers under its key; the matching On method
            // further down is what fires it, and the hosting control is expected to call those
            // methods.
            add { Events.AddHandler(DragDropEventKey, value); }
            remove { Events.RemoveHandler(DragDropEventKey, value); }
        }

        [Description("Raised when an object is dragged into the 's bounds.")]
        [Category("Drag Drop")]
        public event DragEventHandler DragEnter
        {
            add { Events.AddHandler(DragEnterEventKey, value); }
            remove { Events.RemoveHandler(DragEnterEventKey, value); }
        }

        [Description("Raised when an object is dragged out of the 's bounds.")]
        [Category("Drag Drop")]
        public event EventHandler DragLeave
        {
            add { Events.AddHandler(DragLeaveEventKey, value); }
            remove { Events.RemoveHandler(DragLeaveEventKey, value); }
        }

        [Description("Raised when an object is dragged over the 's bounds.")]
        [Category("Drag Drop")]
        public event DragEventHandler DragOver
        {
            add { Events.AddHandler(DragOverEventKey, value); }
            remove { Events.RemoveHandler(DragOverEventKey, value); }
        }

        [Description("Raised during a drag operation.")]
        [Category("Drag Drop")]
        public event GiveFeedbackEventHandler GiveFeedback
        {
            add { Events.AddHandler(GiveFeedbackEventKey, value); }
            remove { Events.RemoveHandler(GiveFeedbackEventKey, value); }
        }

        [Description("Allows the drag operations to be cancelled.")]
        [Category("Drag Drop")]
        public event QueryContinueDragEventHandler QueryContinueDrag
        {
            add { Events.AddHandler(QueryContinueDragEventKey, value); }
            remove { Events.RemoveHandler(QueryContinueDragEventKey, value); }
        }

        [Description("Raised when the mouse pointer is over the  and a  mouse button is pressed.")]
        [Category("Mouse")]
        public event MouseEventHandler MouseDown
        {
            add { Events.AddHandler(MouseDownEventKey, value); }
            remove { Events.RemoveHandler(MouseDownEventKey, value); }
        }

        [Description("Raised when the mouse pointer is hovering the element.")]
        [Category("Mouse")]
        public event MouseEventHandler MouseHover
        {
            add { Events.AddHandler(MouseHoverEventKey, value); }
            remove { Events.RemoveHandler(MouseHoverEventKey, value); }
        }

        [Description("Raised when the mouse pointer is over the  and a mouse button is released.")]
        [Category("Mouse")]
        public event MouseEventHandler MouseUp
        {
            add { Events.AddHandler(MouseUpEventKey, value); }
            remove { Events.RemoveHandler(MouseUpEventKey, value); }
        }

        [Description("Raised when the mouse pointer is moved over the .")]
        [Category("Mouse")]
        public event MouseEventHandler MouseMove
        {
            add { Events.AddHandler(MouseMoveEventKey, value); }
            remove { Events.RemoveHandler(MouseMoveEventKey, value); }
        }

        [Description("Raised when the mouse pointer enters the .")]
        [Category("Mouse")]
        public event EventHandler MouseEnter
        {
            add { Events.AddHandler(MouseEnterEventKey, value); }
            remove { Events.RemoveHandler(MouseEnterEventKey, value); }
        }

        [Description("Raised when the mouse pointer leaves the .")]
        [Category("Mouse")]
        public event EventHandler MouseLeave
        {
            add { Events.AddHandler(MouseLeaveEventKey, value); }
            remove { Events.RemoveHandler(MouseLeaveEventKey, value); }
        }

        [Description("Raised when the  is clicked.")]
        [Category("Action")]
        public event EventHandler Click
        {
            add { Events.AddHandler(ClickEventKey, value); }
            remove { Events.RemoveHandler(ClickEventKey, value); }
        }

        [Description("Raised when the  is double clicked.")]
        [Category("Action")]
        public event EventHandler DoubleClick
        {
            add { Events.AddHandler(DoubleClickEventKey, value); }
            remove { Events.RemoveHandler(DoubleClickEventKey, value); }
        }

        [Description("Raised when a key is pressed while the  has focus.")]
        [Category("Key")]
        public event KeyEventHandler KeyDown
        {
            // Key events reach handlers only through OnKeyDown, OnKeyPress and OnKeyUp; IsInputKey
            // and IsInputChar below default to false.
            add { Events.AddHandler(KeyDownEventKey, value); }
            remove { Events.RemoveHandler(KeyDownEventKey, value); }
        }

        [Description("Raised when a key is pressed while the  has focus.")]
        [Category("Key")]
        public event KeyPressEventHandler KeyPress
        {
            add { Events.AddHandler(KeyPressEventKey, value); }
            remove { Events.RemoveHandler(KeyPressEventKey, value); }
        }

        [Description("Raised when a key is released while the  has focus.")]
        [Category("Key")]
        public event KeyEventHandler KeyUp
        {
            add { Events.AddHandler(KeyUpEventKey, value); }
            remove { Events.RemoveHandler(KeyUpEventKey, value); }
        }

        #endregion

        #region Property and event storage

        /// <summary>
        /// Creates the table on first access, so writing through this property always succeeds;
        /// readers use GetPropertyValue to avoid allocating a table just to find nothing.
        /// </summary>
        protected IDictionary Properties
        {
            get
            {
                if (m_properties == null)
                    m_properties = new LightHashtable();
                return m_properties;
            }
        }

        /// <summary>
        /// Returns null when there is no table; the getters above read null as no stored value.
        /// </summary>
        protected object GetPropertyValue(object key)
        {
            if (m_properties == null)
                return null;
            return m_properties[key];
        }

        /// <summary>
        /// Dropping the table once it is empty returns the element to the no-allocation state,
        /// which GetPropertyValue and IsPropertyDefined both treat as every property unset.
        /// </summary>
        protected void RemovePropertyValue(object key)
        {
            if (m_properties == null)
                return;
            m_properties.Remove(key);
            if (m_properties.Count == 0)
                m_properties = null;
        }

        /// <summary>
        /// Tests presence rather than value, through an IndexOf result of -1.
        /// </summary>
        protected bool IsPropertyDefined(object key)
        {
            if (m_properties == null)
                return false;
            return m_properties.IndexOf(key) != -1;
        }

        /// <summary>
        /// Adding or removing a handler creates the table; RaiseEvent checks the field directly so
        /// firing an event with no subscribers allocates nothing.
        /// </summary>
        protected EventHandlerTable Events
        {
            get
            {
                if (m_events == null)
                    m_events = new EventHandlerTable();
                return m_events;
            }
        }

        /// <summary>
        /// Sender is always this element. DynamicInvoke calls the combined delegate late-bound, so
        /// the handler type must accept (object, EventArgs-derived) arguments, and any exception a
        /// handler throws arrives wrapped in a TargetInvocationException.
        /// </summary>
        protected void RaiseEvent(object eventKey, EventArgs e)
        {
            if (m_events == null)
                return;
            Delegate handler = m_events[eventKey];
            // A key whose handlers were all removed holds null, so it is skipped like a key never
            // added.
            if (handler != null)
                handler.DynamicInvoke(new object[] { this, e });
        }

        #endregion

        #region Painting and coordinates

        [Description("Raised when the foreground of the element is about to be painted.")]
        [Category("Appearance")]
        public event PaintEventHandler Paint
        {
            // Handlers run through OnPaint; the painting methods below do not raise this event
            // themselves.
            add { Events.AddHandler(PaintEventKey, value); }
            remove { Events.RemoveHandler(PaintEventKey, value); }
        }

        /// <summary>
        /// Invalidates only the element's rectangle in the parent. Rectangle.IsEmpty is true only
        /// for the all-zero rectangle, so an element whose Bounds were never set skips the call.
        /// </summary>
        public void Invalidate()
        {
            WinCalendar parent = ParentControl;
            if ((object)parent == null)
                return;
            Rectangle bounds = Bounds;
            if (!bounds.IsEmpty)
                ((Control)parent).Invalidate(bounds);
        }

        /// <summary>
        /// rect is in element coordinates and is shifted into parent coordinates first: with Bounds
        /// at (100,40), rect (5,5,10,10) becomes (105,45,10,10). Nothing is clipped to Bounds.
        /// </summary>
        public void Invalidate(Rectangle rect)
        {
            WinCalendar parent = ParentControl;
            if ((object)parent == null)
                return;
            rect.Offset(Bounds.Location);
            // After the offset, IsEmpty is true only when the element sits at (0,0) and rect is
            // all zeros.
            if (!rect.IsEmpty)
                ((Control)parent).Invalidate(rect);
        }

        /// <summary>
        /// The element's top-left corner in the parent's client coordinates; without a parent it is
        /// (0,0), so the conversions below leave points unchanged.
        /// </summary>
        internal Point ClientPosition
        {
            get
            {
                if ((object)ParentControl == null)
                    return Point.Empty;
                return Bounds.Location;
            }
        }

        /// <summary>
        /// Parent to element: with Bounds at (100,40), parent point (130,50) becomes (30,10).
        /// </summary>
        public Point ParentPointToClient(Point point)
        {
            Point position = ClientPosition;
            return new Point(point.X - position.X, point.Y - position.Y);
        }

        /// <summary>
        /// Screen to element in two steps: the parent control converts screen to its client
        /// coordinates, then ParentPointToClient subtracts the element's location.
        /// </summary>
        public Point PointToClient(Point point)
        {
            WinCalendar parent = ParentControl;
            if ((object)parent == null)
                throw new InvalidOperationException("An attempt was made to convert screen coordinates for an element that does not belong to a parent.");
            return ParentPointToClient(((Control)parent).PointToClient(point));
        }

        /// <summary>
        /// Element to parent, the inverse of ParentPointToClient: element point (30,10) with Bounds
        /// at (100,40) becomes (130,50).
        /// </summary>
        public Point ClientPointToParent(Point point)
        {
            Point position = ClientPosition;
            return new Point(position.X + point.X, position.Y + point.Y);
        }

        /// <summary>
        /// Element to screen: the element location is added first, then the parent control converts
        /// its client point to screen. Unlike the parent-relative methods, this throws when there
        /// is no parent.
        /// </summary>
        public Point PointToScreen(Point point)
        {
            Control parent = ParentControl;
            if (parent == null)
                throw new InvalidOperationException("An attempt was made to convert screen coordinates for an element that does not belong to a parent.");
            return parent.PointToScreen(ClientPointToParent(point));
        }

        /// <summary>
        /// Only the location is converted; the size is kept as given.
        /// </summary>
        public Rectangle RectangleToClient(Rectangle rectangle)
        {
            return new Rectangle(PointToClient(rectangle.Location), rectangle.Size);
        }

        public Rectangle RectangleToScreen(Rectangle rectangle)
        {
            return new Rectangle(PointToScreen(rectangle.Location), rectangle.Size);
        }

        /// <summary>
        /// Paints in element-local coordinates, filling ClientRectangle at (0,0) rather than
        /// Bounds. The back colour goes first and the image on top of it.
        /// </summary>
        protected internal virtual void PaintBackground(PaintEventArgs e)
        {
            Color backColor = BackColor;
            // A transparent back colour skips the fill entirely, leaving whatever the parent
            // painted, and no brush is created.
            if (backColor != Color.Transparent)
            {
                // The brush is disposed at the end of the block, so each paint creates and frees
                // its own brush.
                using (Brush brush = new SolidBrush(backColor))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }

            // The enum is cast by numeric value to the drawing library's ImageStyle, so the two
            // enums' members must keep matching values.
            Image image = BackgroundImage;
            if (image != null)
                DrawTool.DrawImage(e.Graphics, ClientRectangle, image, BackgroundImageAlignment, (Xceed.Utils.Drawing.ImageStyle)BackgroundImageStyle, true, 1d);
        }

        /// <summary>
        /// Empty by default; derived elements draw their content here over the background.
        /// </summary>
        protected internal virtual void PaintForeground(PaintEventArgs e)
        {
        }

        #endregion

        #region Event raisers

        /// <summary>
        /// The hosting control forwards drag-and-drop notifications through these methods;
        /// overrides should call the base method or handlers are not raised.
        /// </summary>
        protected internal virtual void OnDragDrop(DragEventArgs e)
        {
            RaiseEvent(DragDropEventKey, e);
        }

        protected internal virtual void OnDragEnter(DragEventArgs e)
        {
            RaiseEvent(DragEnterEventKey, e);
        }

        protected internal virtual void OnDragLeave(EventArgs e)
        {
            RaiseEvent(DragLeaveEventKey, e);
        }

        protected internal virtual void OnDragOver(DragEventArgs e)
        {
            RaiseEvent(DragOverEventKey, e);
        }

        protected internal virtual void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            RaiseEvent(GiveFeedbackEventKey, e);
        }

        protected internal virtual void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            RaiseEvent(QueryContinueDragEventKey, e);
        }

        /// <summary>
        /// Mouse arguments are passed on as received, without conversion by this class.
        /// </summary>
        protected internal virtual void OnMouseDown(MouseEventArgs e)
        {
            RaiseEvent(MouseDownEventKey, e);
        }

        protected internal virtual void OnMouseUp(MouseEventArgs e)
        {
            RaiseEvent(MouseUpEventKey, e);
        }

        protected internal virtual void OnMouseHover(EventArgs e)
        {
            RaiseEvent(MouseHoverEventKey, e);
        }

        protected internal virtual void OnMouseMove(MouseEventArgs e)
        {
            RaiseEvent(MouseMoveEventKey, e);
        }

        protected internal virtual void OnMouseEnter(EventArgs e)
        {
            RaiseEvent(MouseEnterEventKey, e);
        }

        protected internal virtual void OnMouseLeave(EventArgs e)
        {
            RaiseEvent(MouseLeaveEventKey, e);
        }

        protected internal virtual void OnClick(EventArgs e)
        {
            RaiseEvent(ClickEventKey, e);
        }

        protected internal virtual void OnDoubleClick(EventArgs e)
        {
            RaiseEvent(DoubleClickEventKey, e);
        }

        protected internal virtual void OnKeyDown(KeyEventArgs e)
        {
            RaiseEvent(KeyDownEventKey, e);
        }

        protected internal virtual void OnKeyPress(KeyPressEventArgs e)
        {
            RaiseEvent(KeyPressEventKey, e);
        }

        protected internal virtual void OnKeyUp(KeyEventArgs e)
        {
            RaiseEvent(KeyUpEventKey, e);
        }

        /// <summary>
        /// Raises the Paint event only; PaintBackground and PaintForeground are separate calls the
        /// host has to make.
        /// </summary>
        protected internal virtual void OnPaint(PaintEventArgs e)
        {
            RaiseEvent(PaintEventKey, e);
        }

        /// <summary>
        /// Returning false means the element does not claim any key as input; derived elements
        /// override to claim keys.
        /// </summary>
        protected internal virtual bool IsInputKey(Keys keyData)
        {
            return false;
        }

        /// <summary>
        /// Same as IsInputKey, for characters.
        /// </summary>
        protected internal virtual bool IsInputChar(char charCode)
        {
            return false;
        }

        #endregion

        #region Keys

        /// <summary>
        /// Each key is a distinct object compared by identity, so no two entries in either table
        /// can collide; property keys and change-event keys are separate objects.
        /// </summary>
        private static readonly object FontPropertyKey = new object();
        private static readonly object FontChangedEventKey = new object();
        private static readonly object ForeColorPropertyKey = new object();
        private static readonly object ForeColorChangedEventKey = new object();
        private static readonly object BackColorPropertyKey = new object();
        private static readonly object BackColorChangedEventKey = new object();
        private static readonly object BackgroundImagePropertyKey = new object();
        private static readonly object BackgroundImageChangedEventKey = new object();
        private static readonly object BackgroundImageAlignmentPropertyKey = new object();
        private static readonly object BackgroundImageAlignmentChangedEventKey = new object();
        private static readonly object BackgroundImageStylePropertyKey = new object();
        private static readonly object BackgroundImageStyleChangedEventKey = new object();
        private static readonly object AllowDropPropertyKey = new object();
        private static readonly object AllowDropChangedEventKey = new object();
        /// <summary>
        /// Keys for the events that have no backing property.
        /// </summary>
        private static readonly object DragDropEventKey = new object();
        private static readonly object DragEnterEventKey = new object();
        private static readonly object DragLeaveEventKey = new object();
        private static readonly object DragOverEventKey = new object();
        private static readonly object GiveFeedbackEventKey = new object();
        private static readonly object QueryContinueDragEventKey = new object();
        private static readonly object MouseDownEventKey = new object();
        private static readonly object MouseHoverEventKey = new object();
        private static readonly object MouseUpEventKey = new object();
        private static readonly object MouseMoveEventKey = new object();
        private static readonly object MouseEnterEventKey = new object();
        private static readonly object MouseLeaveEventKey = new object();
        private static readonly object ClickEventKey = new object();
        private static readonly object DoubleClickEventKey = new object();
        private static readonly object KeyDownEventKey = new object();
        private static readonly object KeyPressEventKey = new object();
        private static readonly object KeyUpEventKey = new object();
        private static readonly object PaintEventKey = new object();

        #endregion

        /// <summary>
        /// Maps each event key object to one combined delegate; adding and removing go through
        /// Delegate.Combine and Delegate.Remove, so one key can hold many handlers.
        /// </summary>
        public class EventHandlerTable : ICloneable
        {
            private LightHashtable m_events;

            public EventHandlerTable()
            {
                // Creates its table right away, so the methods below never see a null table on
                // this instance.
                m_events = new LightHashtable();
            }

            /// <summary>
            /// Builds a new table from the template's table; null throws rather than producing an
            /// empty table.
            /// </summary>
            public EventHandlerTable(EventHandlerTable template)
            {
                if (template == null)
                    throw new ArgumentNullException("template");
                m_events = new LightHashtable(template.m_events);
            }

            public virtual Delegate this[object eventKey]
            {
                // Casts the stored entry to Delegate; a key whose handlers were all removed holds
                // null.
                get { return (Delegate)m_events[eventKey]; }
                // Replaces every handler under the key at once instead of combining.
                set { m_events[eventKey] = value; }
            }

            public virtual void AddHandler(object eventKey, Delegate handler)
            {
                // Delegate.Combine with a null first argument returns the handler itself, so the
                // first AddHandler for a key stores the handler alone.
                m_events[eventKey] = Delegate.Combine((Delegate)m_events[eventKey], handler);
            }

            public virtual void RemoveHandler(object eventKey, Delegate handler)
            {
                // Removing the last handler leaves null under the key rather than removing the
                // key.
                m_events[eventKey] = Delegate.Remove((Delegate)m_events[eventKey], handler);
            }

            public object Clone()
            {
                // Clones through the copy constructor.
                return new EventHandlerTable(this);
            }

            /// <summary>
            /// Adds only keys this table lacks; a key present in both keeps this table's handlers,
            /// and the other table's handlers for it are not merged in.
            /// </summary>
            public virtual void Combine(EventHandlerTable eventHandlerTable)
            {
                if (eventHandlerTable.m_events != null)
                {
                    foreach (object key in eventHandlerTable.m_events.Keys)
                    {
                        if (!m_events.Contains(key))
                            m_events.Add(key, eventHandlerTable.m_events[key]);
                    }
                }
            }
        }
    }
}
