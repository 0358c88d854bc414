/*
 * Holds the print style of a grid group as a set of optional settings kept in the inherited
 * Properties store, each under its own private static key object. A setting counts as defined only
 * while its key is present. When it is not defined, the getter returns a fixed or virtual default,
 * and the Reset methods remove the key. Value settings raise their Changed event when a store
 * changes the value or when the first explicit value is stored, while nested styles for the
 * borders and each row kind are created on first read, so reading one marks it defined. Public
 * Xml-prefixed proxies expose the nested styles to XmlSerializer and return null when nothing
 * should be written, and the obsolete MarginWidth members forward to SideMarginWidth.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Grid.Reporting.Design;
using Grid = Xceed.Grid;
using System.Xml.Serialization;

namespace Xceed.Grid.Reporting
{
   /// <summary>
   /// Every member below reaches its state only through the base class's Properties collection
   /// (Contains, the indexer and Remove). Apart from the static keys, the only per-instance state
   /// declared here is the event handler fields.
   /// </summary>
   public class GroupReportStyle : GridElementReportStyle
   {
      /// <summary>
      /// Starts with no setting defined, so every getter returns its default until something is
      /// stored. For example, SideMarginWidth reads 10, KeepTogether reads false and
      /// RowHeightExpansion reads NeverExpand.
      /// </summary>
      public GroupReportStyle()
         : base()
      {
      }

      /// <summary>
      /// Copy constructor used by Clone. It adds nothing beyond the base constructor, so how the
      /// stored settings and nested styles reach the copy is decided entirely by
      /// GridElementReportStyle.
      /// </summary>
      protected GroupReportStyle( GroupReportStyle groupReportStyle )
         : base( groupReportStyle )
      {
      }

      /// <summary>
      /// Builds the copy through the protected constructor so the result is a GroupReportStyle and
      /// keeps the group members. A subclass that does not override Clone would get a
      /// GroupReportStyle back, not its own type.
      /// </summary>
      public override object Clone()
      {
         return new GroupReportStyle( this );
      }

      #region TopBorder Property

      /// <summary>
      /// Used only as a reference identity for the top border entry in Properties. Being static,
      /// the same key object serves every instance, so entries never collide with other settings'
      /// keys.
      /// </summary>
      private static readonly object TopBorderPropertyKey = new object();

      /// <summary>
      /// Content visibility makes the designer write the border's inner settings instead of
      /// assigning a new object. XmlIgnore leaves XML output to XmlTopBorder, since this property
      /// has no setter that XmlSerializer could use.
      /// </summary>
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the group's top border." )]
      [XmlIgnore]
      [Category( "Appearance" )]
      [EndUserDisplayName( "Line Above" )]
      [EndUserGlobalBrowsable( false )]
      [TypeConverter( typeof( ReportLineConverter ) )]
      public ReportLine TopBorder
      {
         // Returns the stored border, or creates, stores and returns an empty one. As a result,
         // even a read-only look sets IsTopBorderDefined to true. Code that only wants to inspect
         // should test IsTopBorderDefined first to avoid creating an entry.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.TopBorderPropertyKey ) )
               return (ReportLine)this.Properties[ GroupReportStyle.TopBorderPropertyKey ];

            ReportLine newReportStyle = new ReportLine();
            this.Properties[ GroupReportStyle.TopBorderPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      /// <summary>
      /// Pure key test with no side effects. It becomes true after the first TopBorder read or a
      /// non-null XmlTopBorder assignment, and false after ResetTopBorder.
      /// </summary>
      [Browsable( false )]
      public bool IsTopBorderDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.TopBorderPropertyKey );
         }
      }

      /// <summary>
      /// Drops the stored border, so the next TopBorder read builds a fresh empty one. It raises no
      /// event and does nothing when no border is stored.
      /// </summary>
      public void ResetTopBorder()
      {
         if( this.Properties.Contains( GroupReportStyle.TopBorderPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.TopBorderPropertyKey );
      }

      /// <summary>
      /// Tests definition before touching TopBorder so this check never creates a border itself. A
      /// border that exists but has none of dash style, fore color or thickness defined counts as
      /// empty and is not written.
      /// </summary>
      private bool ShouldSerializeTopBorder()
      {
         if( !this.IsTopBorderDefined )
            return false;

         ReportLine reportLine = this.TopBorder;

         return ( reportLine.IsDashStyleDefined || reportLine.IsForeColorDefined || reportLine.IsThicknessDefined );
      }

      /// <summary>
      /// Serialization proxy for TopBorder. It is hidden from the property grid, the editor and
      /// designer code, and gives XmlSerializer a readable and writable member written as the
      /// element TopBorder.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [XmlElement( "TopBorder" )]
      public ReportLine XmlTopBorder
      {
         // Null makes XmlSerializer leave the element out. For example, a border that was only
         // read by a painter and never changed yields null here, while one with a thickness set
         // returns the stored instance.
         get
         {
            if( !this.ShouldSerializeTopBorder() )
               return null;
            else
               return this.TopBorder;
         }
         // On load, null clears the entry and any other value is stored by reference in place of
         // the current one. This bypasses the lazy getter and raises no event.
         set
         {
            if( value == null )
               this.ResetTopBorder();
            else
               this.Properties[ GroupReportStyle.TopBorderPropertyKey ] = value;
         }
      }

      #endregion TopBorder Property

      #region BottomBorder Property

      /// <summary>
      /// Key for the bottom border entry, used by the members in this region the same way as the
      /// top border key.
      /// </summary>
      private static readonly object BottomBorderPropertyKey = new object();

      /// <summary>
      /// Same split as TopBorder: designers write the inner settings, and XmlBottomBorder carries
      /// the XML form.
      /// </summary>
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the group's bottom border." )]
      [XmlIgnore]
      [Category( "Appearance" )]
      [EndUserDisplayName( "Line Below" )]
      [EndUserGlobalBrowsable( false )]
      [TypeConverter( typeof( ReportLineConverter ) )]
      public ReportLine BottomBorder
      {
         // Lazy like TopBorder: the first read stores a new empty ReportLine, so
         // IsBottomBorderDefined turns true just from being read.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.BottomBorderPropertyKey ) )
               return (ReportLine)this.Properties[ GroupReportStyle.BottomBorderPropertyKey ];

            ReportLine newReportStyle = new ReportLine();
            this.Properties[ GroupReportStyle.BottomBorderPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      [Browsable( false )]
      public bool IsBottomBorderDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.BottomBorderPropertyKey );
         }
      }

      /// <summary>
      /// Removes the entry silently; no change event exists for the border objects.
      /// </summary>
      public void ResetBottomBorder()
      {
         if( this.Properties.Contains( GroupReportStyle.BottomBorderPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.BottomBorderPropertyKey );
      }

      /// <summary>
      /// The definition test must come first, because reading BottomBorder on an undefined style
      /// would create and store a border as a side effect. A defined border is written only if its
      /// dash style, fore color or thickness is defined.
      /// </summary>
      private bool ShouldSerializeBottomBorder()
      {
         if( !this.IsBottomBorderDefined )
            return false;

         ReportLine reportLine = this.BottomBorder;

         return ( reportLine.IsDashStyleDefined || reportLine.IsForeColorDefined || reportLine.IsThicknessDefined );
      }

      /// <summary>
      /// XML proxy under the element name BottomBorder, hidden from the property grid and
      /// designers.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [XmlElement( "BottomBorder" )]
      public ReportLine XmlBottomBorder
      {
         // Returns null for an undefined border or one with no defined line settings, so empty
         // borders add no XML.
         get
         {
            if( !this.ShouldSerializeBottomBorder() )
               return null;
            else
               return this.BottomBorder;
         }
         // Null resets, and any other ReportLine replaces the stored one directly without raising
         // an event.
         set
         {
            if( value == null )
               this.ResetBottomBorder();
            else
               this.Properties[ GroupReportStyle.BottomBorderPropertyKey ] = value;
         }
      }

      #endregion BottomBorder Property

      #region Collapsed Property

      /// <summary>
      /// Key for the stored collapsed flag. When the key is absent, the flag reads false.
      /// </summary>
      private static readonly object CollapsedPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the Collapsed property is changed" )]
      public event EventHandler CollapsedChanged;

      /// <summary>
      /// Invokes CollapsedChanged with this style as sender. An override that skips the base call
      /// stops subscribers from being notified.
      /// </summary>
      protected virtual void OnCollapsedChanged( System.EventArgs e )
      {
         if( ( this.CollapsedChanged != null ) )
            this.CollapsedChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "Indicates if the group is collapsed when it is printed in the report." )]
      [EndUserGlobalBrowsable( false )]
      public bool Collapsed
      {
         // The && stops before the cast when the key is absent, so an undefined style reads false
         // without touching the store.
         get
         {
            return this.Properties.Contains( GroupReportStyle.CollapsedPropertyKey ) && (bool)this.Properties[ GroupReportStyle.CollapsedPropertyKey ];
         }
         // Returns early only when a value is stored and equal. Setting false on an undefined
         // style therefore still stores false, marks it defined and raises CollapsedChanged, even
         // though the getter already read false.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.CollapsedPropertyKey ) && ( (bool)this.Properties[ GroupReportStyle.CollapsedPropertyKey ] == value ) )
               return;

            this.Properties[ GroupReportStyle.CollapsedPropertyKey ] = value;
            this.OnCollapsedChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsCollapsedDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.CollapsedPropertyKey );
         }
      }

      /// <summary>
      /// Raises CollapsedChanged only when an entry was actually removed. Afterwards Collapsed
      /// reads false.
      /// </summary>
      public void ResetCollapsed()
      {
         if( this.Properties.Contains( GroupReportStyle.CollapsedPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.CollapsedPropertyKey );
            this.OnCollapsedChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Follows the System.ComponentModel ShouldSerialize naming pattern. An explicitly stored
      /// false is written, because definition rather than value decides.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeCollapsed()
      {
         return this.IsCollapsedDefined;
      }

      #endregion Collapsed Property

      #region FooterRow Property

      /// <summary>
      /// Key for the nested style applied to footer rows of the group.
      /// </summary>
      private static readonly object FooterRowPropertyKey = new object();

      /// <summary>
      /// The converter is named by a string, so its type is only resolved when something asks for a
      /// converter for this property.
      /// </summary>
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the rows contained in a group's FooterRows section." )]
      [XmlIgnore]
      [EndUserBrowsable( false )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
      public RowReportStyle FooterRow
      {
         // Lazily creates a RowReportStyle on first read and keeps it, so later changes made
         // through the returned object stay attached to this group style.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.FooterRowPropertyKey ) )
               return (RowReportStyle)this.Properties[ GroupReportStyle.FooterRowPropertyKey ];

            RowReportStyle newReportStyle = new RowReportStyle();
            this.Properties[ GroupReportStyle.FooterRowPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      [Browsable( false )]
      public bool IsFooterRowDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.FooterRowPropertyKey );
         }
      }

      /// <summary>
      /// Removes the footer style with no event. A later FooterRow read starts from a new, empty
      /// RowReportStyle.
      /// </summary>
      public void ResetFooterRow()
      {
         if( this.Properties.Contains( GroupReportStyle.FooterRowPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.FooterRowPropertyKey );
      }

      /// <summary>
      /// XML proxy written as the FooterRow element. It is hidden from designers and the property
      /// grid.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [XmlElement( "FooterRow" )]
      public RowReportStyle XmlFooterRow
      {
         // Unlike the border proxies, this proxy writes the footer style whenever it is defined.
         // It does not check whether the style holds any settings, so a style created by a mere
         // read is written too.
         get
         {
            if( !this.IsFooterRowDefined )
               return null;
            else
               return this.FooterRow;
         }
         // Null resets, and any other value is stored by reference as the footer style.
         set
         {
            if( value == null )
               this.ResetFooterRow();
            else
               this.Properties[ GroupReportStyle.FooterRowPropertyKey ] = value;
         }
      }

      #endregion FooterRow Property



      #region HeaderRow Property

      /// <summary>
      /// Key for the nested style applied to the group's header rows.
      /// </summary>
      private static readonly object HeaderRowPropertyKey = new object();

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the rows contained in a group's HeaderRows section." )]
      [Category( "Appearance" )]
      [EndUserBrowsable( false )]
      [XmlIgnore]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
      public RowReportStyle HeaderRow
      {
         // On first read, stores and returns a new RowReportStyle, so the read alone marks the
         // header style defined.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.HeaderRowPropertyKey ) )
               return (RowReportStyle)this.Properties[ GroupReportStyle.HeaderRowPropertyKey ];

            RowReportStyle newReportStyle = new RowReportStyle();
            this.Properties[ GroupReportStyle.HeaderRowPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      [Browsable( false )]
      public bool IsHeaderRowDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.HeaderRowPropertyKey );
         }
      }

      /// <summary>
      /// Silent removal: header row style changes raise no event in this class.
      /// </summary>
      public void ResetHeaderRow()
      {
         if( this.Properties.Contains( GroupReportStyle.HeaderRowPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.HeaderRowPropertyKey );
      }

      /// <summary>
      /// XML proxy named HeaderRow. It returns the stored style whenever one is defined, regardless
      /// of its content.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [XmlElement( "HeaderRow" )]
      public RowReportStyle XmlHeaderRow
      {
         get
         {
            if( !this.IsHeaderRowDefined )
               return null;
            else
               return this.HeaderRow;
         }
         // Null clears the header style, and a non-null value replaces it without going through
         // the lazy getter.
         set
         {
            if( value == null )
               this.ResetHeaderRow();
            else
               this.Properties[ GroupReportStyle.HeaderRowPropertyKey ] = value;
         }
      }

      #endregion HeaderRow Property

      #region GroupManagerRow Property

      /// <summary>
      /// Key for the nested style applied to group manager rows in the group.
      /// </summary>
      private static readonly object GroupManagerRowPropertyKey = new object();

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the GroupManagerRows contained in the group." )]
      [Category( "Appearance" )]
      [EndUserBrowsable( false )]
      [XmlIgnore]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
      public RowReportStyle GroupManagerRow
      {
         // Same lazy creation as the other row styles: the first read stores a new RowReportStyle
         // under this key.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.GroupManagerRowPropertyKey ) )
               return (RowReportStyle)this.Properties[ GroupReportStyle.GroupManagerRowPropertyKey ];

            RowReportStyle newReportStyle = new RowReportStyle();
            this.Properties[ GroupReportStyle.GroupManagerRowPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      [Browsable( false )]
      public bool IsGroupManagerRowDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.GroupManagerRowPropertyKey );
         }
      }

      /// <summary>
      /// Drops the group manager row style, if any, without notification.
      /// </summary>
      public void ResetGroupManagerRow()
      {
         if( this.Properties.Contains( GroupReportStyle.GroupManagerRowPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.GroupManagerRowPropertyKey );
      }

      /// <summary>
      /// XML proxy named GroupManagerRow. Any defined style is written, and an undefined one yields
      /// null and no element.
      /// </summary>
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      [XmlElement( "GroupManagerRow" )]
      public RowReportStyle XmlGroupManagerRow
      {
         get
         {
            if( !this.IsGroupManagerRowDefined )
               return null;
            else
               return this.GroupManagerRow;
         }
         // Null resets the style, and any other value is stored as given.
         set
         {
            if( value == null )
               this.ResetGroupManagerRow();
            else
               this.Properties[ GroupReportStyle.GroupManagerRowPropertyKey ] = value;
         }
      }

      #endregion GroupManagerRow Property

      #region KeepTogether Property

      /// <summary>
      /// Key for the stored keep-together flag. When the key is absent, the flag comes from
      /// DefaultKeepTogether.
      /// </summary>
      private static readonly object KeepTogetherPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the KeepTogether property is changed" )]
      public event EventHandler KeepTogetherChanged;

      /// <summary>
      /// Raises KeepTogetherChanged. It is called from the setter and from ResetKeepTogether.
      /// </summary>
      protected virtual void OnKeepTogetherChanged( System.EventArgs e )
      {
         if( ( this.KeepTogetherChanged != null ) )
            this.KeepTogetherChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "Indicates if the content of the group should be kept together when it is printed in a report." )]
      [EndUserGlobalBrowsable( false )]
      [EndUserDisplayName( "Avoid Splitting Groups" )]
      public bool KeepTogether
      {
         // Falls back to the virtual DefaultKeepTogether, so a subclass can change what an
         // undefined style reports without storing anything.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.KeepTogetherPropertyKey ) )
               return (bool)this.Properties[ GroupReportStyle.KeepTogetherPropertyKey ];

            return this.DefaultKeepTogether;
         }
         // Skips only a repeat of a stored value. Assigning a value equal to the default on an
         // undefined style still stores it and raises KeepTogetherChanged.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.KeepTogetherPropertyKey ) && ( (bool)this.Properties[ GroupReportStyle.KeepTogetherPropertyKey ] == value ) )
               return;
            this.Properties[ GroupReportStyle.KeepTogetherPropertyKey ] = value;
            this.OnKeepTogetherChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Default used while KeepTogether is not stored. Overriding it changes the getter result but
      /// not IsKeepTogetherDefined or serialization.
      /// </summary>
      protected virtual bool DefaultKeepTogether
      {
         get
         {
            return false;
         }
      }

      [Browsable( false )]
      public bool IsKeepTogetherDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.KeepTogetherPropertyKey );
         }
      }

      /// <summary>
      /// After removal the getter reports DefaultKeepTogether. The event fires whenever an entry
      /// was removed, even if the default equals the removed value.
      /// </summary>
      public void ResetKeepTogether()
      {
         if( this.Properties.Contains( GroupReportStyle.KeepTogetherPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.KeepTogetherPropertyKey );
            this.OnKeepTogetherChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Writes KeepTogether only when explicitly stored, so an overridden default is never
      /// persisted by this style.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeKeepTogether()
      {
         return this.IsKeepTogetherDefined;
      }

      #endregion KeepTogether Property

      #region MarginWidth Property

#pragma warning disable 0618
      /// <summary>
      /// Obsolete alias. Reading and writing go straight to SideMarginWidth, so both names share
      /// one stored value, the default of 10 and the non-negative check.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The MarginWidth property is obsolete and has been replaced by the SideMarginWidth property." )]
#pragma warning restore 0618
      [Browsable( false )]
      [EndUserDisplayName( "Left Margin Width" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      [Description( "The width of the group's margin, in hundredths of an inch." )]
      [Category( "Appearance" )]
      public int MarginWidth
      {
         get
         {
            return this.SideMarginWidth;
         }
         set
         {
            this.SideMarginWidth = value;
         }
      }

#pragma warning disable 0618
      /// <summary>
      /// Alias of IsSideMarginWidthDefined, so it reports the same stored entry.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The IsMarginWidthDefined property is obsolete and has been replaced by the IsSideMarginWidthDefined property." )]
#pragma warning restore 0618
      [Browsable( false )]
      public bool IsMarginWidthDefined
      {
         get
         {
            return this.IsSideMarginWidthDefined;
         }
      }

      #region ResetMarginWidth Method

#pragma warning disable 0618
      /// <summary>
      /// Forwards to ResetSideMarginWidth, so after it runs both MarginWidth and SideMarginWidth
      /// read 10 again.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The ResetMarginWidth method is obsolete and has been replaced by the ResetSideMarginWidth method." )]
#pragma warning restore 0618
      [Browsable( false )]
      public void ResetMarginWidth()
      {
         this.ResetSideMarginWidth();
      }

      #endregion ResetMarginWidth Method

      #region ShouldSerializeMarginWidth Method

#pragma warning disable 0618
      /// <summary>
      /// Answers from the shared SideMarginWidth entry, matching ShouldSerializeSideMarginWidth.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The ShouldSerializeMarginWidth method is obsolete and has been replaced by the ShouldSerializeSideMarginWidth method." )]
#pragma warning restore 0618
      [Browsable( false )]
      public bool ShouldSerializeMarginWidth()
      {
         return this.IsSideMarginWidthDefined;
      }

      #endregion ShouldSerializeMarginWidth Method

      #region MarginWidthChanged Event

#pragma warning disable 0618
      /// <summary>
      /// Old change event kept for existing subscribers. The SideMarginWidth setter raises it on
      /// each stored change.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The MarginWidthChanged event is obsolete and has been replaced by the SideMarginWidthChanged event." )]
#pragma warning restore 0618
      [Browsable( false )]
      [Category( "Property Changed" )]
      [Description( "Raised when the value of the MarginWidth property is changed" )]
      public event EventHandler MarginWidthChanged;

      #region OnMarginWidthChanged Method

#pragma warning disable 0618
      /// <summary>
      /// Raises MarginWidthChanged with this style as sender. In this class it is called only from
      /// the SideMarginWidth setter.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Obsolete( "The OnMarginWidthChanged method is obsolete and has been replaced by the OnSideMarginWidthChanged method." )]
#pragma warning restore 0618
      protected virtual void OnMarginWidthChanged( System.EventArgs e )
      {
         if( ( this.MarginWidthChanged != null ) )
            this.MarginWidthChanged( this, e );
      }

      #endregion OnMarginWidthChanged Method

      #endregion MarginWidthChanged Event

      #endregion MarginWidth Property

      #region SideMarginWidth Property

      /// <summary>
      /// Key for the side margin value, shared by the SideMarginWidth members and the obsolete
      /// MarginWidth aliases.
      /// </summary>
      private static readonly object SideMarginWidthPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the SideMarginWidth property is changed" )]
      public event EventHandler SideMarginWidthChanged;

      /// <summary>
      /// Raises SideMarginWidthChanged. It is called after each stored change and after a reset
      /// that removed an entry.
      /// </summary>
      protected virtual void OnSideMarginWidthChanged( System.EventArgs e )
      {
         if( ( this.SideMarginWidthChanged != null ) )
            this.SideMarginWidthChanged( this, e );
      }

      /// <summary>
      /// Value in hundredths of an inch according to the Description, so the default of 10 equals
      /// one tenth of an inch.
      /// </summary>
      [Category( "Appearance" )]
      [EndUserDisplayName( "Left Margin Width" )]
      [EndUserGlobalBrowsable( false )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      [Description( "The width of the group's side margin, in hundredths of an inch." )]
      public int SideMarginWidth
      {
         // The fallback of 10 is fixed here rather than supplied by a virtual Default property,
         // unlike TopMargin and BottomMargin.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.SideMarginWidthPropertyKey ) )
               return (int)this.Properties[ GroupReportStyle.SideMarginWidthPropertyKey ];

            return 10;
         }
         // The equality check comes before the range check. Because only non-negative values are
         // stored through this setter, a negative value never matches and always reaches the
         // throw. For example, setting 25 on a fresh style stores 25 and raises both events,
         // setting 25 again returns at once, and setting -1 throws and leaves 25 in place.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.SideMarginWidthPropertyKey ) && ( (int)this.Properties[ GroupReportStyle.SideMarginWidthPropertyKey ] == value ) )
               return;
            if( value < 0 )
               throw new ArgumentOutOfRangeException( "SideMarginWidth", value, "SideMarginWidth must be greater than or equal to zero." );

            this.Properties[ GroupReportStyle.SideMarginWidthPropertyKey ] = value;
            // The obsolete event fires first, then the current one. Handlers on either event see
            // the new value already stored.
            this.OnMarginWidthChanged( EventArgs.Empty );
            this.OnSideMarginWidthChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// True only while a side margin is stored. Reading the default of 10 does not define it.
      /// </summary>
      [Browsable( false )]
      public bool IsSideMarginWidthDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.SideMarginWidthPropertyKey );
         }
      }

      #region ResetSideMarginWidth Method

      /// <summary>
      /// Removes the stored width so the getter returns 10 again. It raises SideMarginWidthChanged
      /// when there was something to remove.
      /// </summary>
      public void ResetSideMarginWidth()
      {
         if( this.Properties.Contains( GroupReportStyle.SideMarginWidthPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.SideMarginWidthPropertyKey );
            this.OnSideMarginWidthChanged( EventArgs.Empty );
         }
      }

      #endregion ResetSideMarginWidth Method

      #region ShouldSerializeSideMarginWidth Method

      /// <summary>
      /// Writes the side margin only when explicitly stored. An explicit 10 is still written even
      /// though it equals the fallback.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeSideMarginWidth()
      {
         return this.IsSideMarginWidthDefined;
      }

      #endregion ShouldSerializeSideMarginWidth Method

      #endregion SideMarginWidth Property

      #region TopMargin Property

      /// <summary>
      /// Key for the top margin height. When the key is absent, the value comes from
      /// DefaultTopMargin.
      /// </summary>
      private static readonly object TopMarginPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the TopMargin property is changed" )]
      public event EventHandler TopMarginChanged;

      /// <summary>
      /// Raises TopMarginChanged from the setter and from ResetTopMargin.
      /// </summary>
      protected virtual void OnTopMarginChanged( System.EventArgs e )
      {
         if( ( this.TopMarginChanged != null ) )
            this.TopMarginChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "The height of the group's top margin, in hundredths of an inch." )]
      [EndUserGlobalBrowsable( false )]
      [EndUserDisplayName( "Margin Above" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      public int TopMargin
      {
         // Stored value first, then the virtual DefaultTopMargin, which is 0 in this class.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.TopMarginPropertyKey ) )
               return (int)this.Properties[ GroupReportStyle.TopMarginPropertyKey ];

            return this.DefaultTopMargin;
         }
         // Rejects negatives after the equality shortcut. For example, with nothing stored,
         // setting 0 stores 0, marks the margin defined and raises TopMarginChanged.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.TopMarginPropertyKey ) && ( (int)this.Properties[ GroupReportStyle.TopMarginPropertyKey ] == value ) )
               return;
            if( value < 0 )
               throw new ArgumentOutOfRangeException( "TopMargin", value, "TopMargin must be greater than or equal to zero." );

            this.Properties[ GroupReportStyle.TopMarginPropertyKey ] = value;
            this.OnTopMarginChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsTopMarginDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.TopMarginPropertyKey );
         }
      }

      /// <summary>
      /// Overridable fallback for TopMargin. Subclasses can return a different default while
      /// IsTopMarginDefined stays false.
      /// </summary>
      protected virtual int DefaultTopMargin
      {
         get
         {
            return 0;
         }
      }

      /// <summary>
      /// Restores the default by removing the entry, and raises the event only if an entry existed.
      /// </summary>
      public void ResetTopMargin()
      {
         if( this.Properties.Contains( GroupReportStyle.TopMarginPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.TopMarginPropertyKey );
            this.OnTopMarginChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Persisted when defined, independent of whether the stored value equals DefaultTopMargin.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeTopMargin()
      {
         return this.IsTopMarginDefined;
      }

      #endregion TopMargin Property

      #region BottomMargin Property

      /// <summary>
      /// Key for the bottom margin height, handled the same way as the top margin.
      /// </summary>
      private static readonly object BottomMarginPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the BottomMargin property is changed" )]
      public event EventHandler BottomMarginChanged;

      /// <summary>
      /// Raises BottomMarginChanged. It is called after a stored change or a successful reset.
      /// </summary>
      protected virtual void OnBottomMarginChanged( System.EventArgs e )
      {
         if( ( this.BottomMarginChanged != null ) )
            this.BottomMarginChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "The height of the group's bottom margin, in hundredths of an inch." )]
      [EndUserGlobalBrowsable( false )]
      [EndUserDisplayName( "Margin Below" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      public int BottomMargin
      {
         // Returns the stored height or, when undefined, the virtual DefaultBottomMargin.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.BottomMarginPropertyKey ) )
               return (int)this.Properties[ GroupReportStyle.BottomMarginPropertyKey ];

            return this.DefaultBottomMargin;
         }
         // A repeat of the stored value returns before validation. Any new negative value throws
         // ArgumentOutOfRangeException without changing the store.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.BottomMarginPropertyKey ) && ( (int)this.Properties[ GroupReportStyle.BottomMarginPropertyKey ] == value ) )
               return;
            if( value < 0 )
               throw new ArgumentOutOfRangeException( "BottomMargin", value, "BottomMargin must be greater than or equal to zero." );

            this.Properties[ GroupReportStyle.BottomMarginPropertyKey ] = value;
            this.OnBottomMarginChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsBottomMarginDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.BottomMarginPropertyKey );
         }
      }

      /// <summary>
      /// Overridable fallback for BottomMargin, 0 here.
      /// </summary>
      protected virtual int DefaultBottomMargin
      {
         get
         {
            return 0;
         }
      }

      /// <summary>
      /// Removes any stored bottom margin, so the getter falls back to DefaultBottomMargin, and
      /// raises the event only when something was removed.
      /// </summary>
      public void ResetBottomMargin()
      {
         if( this.Properties.Contains( GroupReportStyle.BottomMarginPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.BottomMarginPropertyKey );
            this.OnBottomMarginChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Definition alone decides persistence of BottomMargin.
      /// </summary>
      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeBottomMargin()
      {
         return this.IsBottomMarginDefined;
      }

      #endregion BottomMargin Property

      #region PageBreak Property

      /// <summary>
      /// Key for the stored PageBreak enum value.
      /// </summary>
      private static readonly object PageBreakPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the PageBreak property is changed" )]
      public event EventHandler PageBreakChanged;

      /// <summary>
      /// Raises PageBreakChanged with this style as sender.
      /// </summary>
      protected virtual void OnPageBreakChanged( System.EventArgs e )
      {
         if( ( this.PageBreakChanged != null ) )
            this.PageBreakChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "Indicates when a page break should be applied." )]
      [EndUserGlobalBrowsable( false )]
      [EndUserDisplayName( "Insert Page Breaks" )]
      public PageBreak PageBreak
      {
         // Reads the stored enum, or the virtual DefaultPageBreak (PageBreak.None here) when the
         // key is absent.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.PageBreakPropertyKey ) )
               return (PageBreak)this.Properties[ GroupReportStyle.PageBreakPropertyKey ];

            return this.DefaultPageBreak;
         }
         // Enum values are compared with ==, so assigning the stored value again raises nothing.
         // Unlike the margin setters, there is no range check before storing.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.PageBreakPropertyKey ) && ( (PageBreak)this.Properties[ GroupReportStyle.PageBreakPropertyKey ] == value ) )
               return;
            this.Properties[ GroupReportStyle.PageBreakPropertyKey ] = value;
            this.OnPageBreakChanged( EventArgs.Empty );
         }
      }

      /// <summary>
      /// Overridable fallback for PageBreak, used only while no value is stored.
      /// </summary>
      protected virtual PageBreak DefaultPageBreak
      {
         get
         {
            return PageBreak.None;
         }
      }

      [Browsable( false )]
      public bool IsPageBreakDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.PageBreakPropertyKey );
         }
      }

      /// <summary>
      /// After removal the getter reports DefaultPageBreak, and PageBreakChanged fires only if an
      /// entry was removed.
      /// </summary>
      public void ResetPageBreak()
      {
         if( this.Properties.Contains( GroupReportStyle.PageBreakPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.PageBreakPropertyKey );
            this.OnPageBreakChanged( EventArgs.Empty );
         }
      }

      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializePageBreak()
      {
         return this.IsPageBreakDefined;
      }

      #endregion PageBreak Property

      #region RowHeight Property

      /// <summary>
      /// Key for the fixed row height of the group's rows.
      /// </summary>
      private static readonly object RowHeightPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the RowHeight property is changed" )]
      public event EventHandler RowHeightChanged;

      /// <summary>
      /// Raises RowHeightChanged from the setter and from ResetRowHeight.
      /// </summary>
      protected virtual void OnRowHeightChanged( System.EventArgs e )
      {
         if( ( this.RowHeightChanged != null ) )
            this.RowHeightChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "The height in hundredths of an inch of the rows contained in the group. If set to 0, automatically sized to the row content." )]
      [EndUserDisplayName( "Row Height" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      public int RowHeight
      {
         // Reads 0 when undefined, which the Description defines as sizing rows to their content.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.RowHeightPropertyKey ) )
               return (int)this.Properties[ GroupReportStyle.RowHeightPropertyKey ];

            return 0;
         }
         // The range check comes before the equality check here, so -1 throws even on a fresh
         // style. 0 is accepted and stored explicitly, which marks RowHeight defined and raises
         // the event.
         set
         {
            if( value < 0 )
               throw new ArgumentOutOfRangeException( "RowHeight", value, "RowHeight must be greater than or equal to zero." );

            if( this.Properties.Contains( GroupReportStyle.RowHeightPropertyKey ) && ( (int)this.Properties[ GroupReportStyle.RowHeightPropertyKey ] == value ) )
               return;
            this.Properties[ GroupReportStyle.RowHeightPropertyKey ] = value;
            this.OnRowHeightChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsRowHeightDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.RowHeightPropertyKey );
         }
      }

      /// <summary>
      /// Clears the stored height so the getter returns 0 again, and notifies only when there was a
      /// value to clear.
      /// </summary>
      public void ResetRowHeight()
      {
         if( this.Properties.Contains( GroupReportStyle.RowHeightPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.RowHeightPropertyKey );
            this.OnRowHeightChanged( EventArgs.Empty );
         }
      }

      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeRowHeight()
      {
         return this.IsRowHeightDefined;
      }

      #endregion RowHeight Property

      #region RowHeightExpansion Property

      /// <summary>
      /// Key for the RowHeightExpansion enum value.
      /// </summary>
      private static readonly object RowHeightExpansionPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the RowHeightExpansion property is changed" )]
      public event EventHandler RowHeightExpansionChanged;

      /// <summary>
      /// Raises RowHeightExpansionChanged with this style as sender.
      /// </summary>
      protected virtual void OnRowHeightExpansionChanged( System.EventArgs e )
      {
         if( ( this.RowHeightExpansionChanged != null ) )
            this.RowHeightExpansionChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "Indicates how the height of the rows in the group expands to their content." )]
      [EndUserDisplayName( "Row Height Expansion" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      public RowHeightExpansion RowHeightExpansion
      {
         // Undefined reads as RowHeightExpansion.NeverExpand. This fallback is fixed in the getter
         // and has no virtual Default property to override.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionPropertyKey ) )
               return (RowHeightExpansion)this.Properties[ GroupReportStyle.RowHeightExpansionPropertyKey ];

            return RowHeightExpansion.NeverExpand;
         }
         // Stores any enum value that differs from the stored one and raises the change event. An
         // equal stored value returns early.
         set
         {
            if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionPropertyKey ) && ( (RowHeightExpansion)this.Properties[ GroupReportStyle.RowHeightExpansionPropertyKey ] == value ) )
               return;
            this.Properties[ GroupReportStyle.RowHeightExpansionPropertyKey ] = value;
            this.OnRowHeightExpansionChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsRowHeightExpansionDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.RowHeightExpansionPropertyKey );
         }
      }

      /// <summary>
      /// Removes the stored mode so the getter returns NeverExpand, and raises the event only if an
      /// entry existed.
      /// </summary>
      public void ResetRowHeightExpansion()
      {
         if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.RowHeightExpansionPropertyKey );
            this.OnRowHeightExpansionChanged( EventArgs.Empty );
         }
      }

      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeRowHeightExpansion()
      {
         return this.IsRowHeightExpansionDefined;
      }

      #endregion RowHeightExpansion Property

      #region RowHeightExpansionLimit Property

      /// <summary>
      /// Key for the row height expansion limit.
      /// </summary>
      private static readonly object RowHeightExpansionLimitPropertyKey = new object();

      [Category( "Property Changed" )]
      [Description( "Raised when the value of the RowHeightExpansionLimit property is changed" )]
      public event EventHandler RowHeightExpansionLimitChanged;

      /// <summary>
      /// Raises RowHeightExpansionLimitChanged from the setter and from the reset.
      /// </summary>
      protected virtual void OnRowHeightExpansionLimitChanged( System.EventArgs e )
      {
         if( ( this.RowHeightExpansionLimitChanged != null ) )
            this.RowHeightExpansionLimitChanged( this, e );
      }

      [Category( "Appearance" )]
      [Description( "The height limit, in hundredths of an inch, of the rows contained in the group. A value of 0 indicates there is no height limit." )]
      [EndUserDisplayName( "Row Height Expansion Limit" )]
      [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, " + AssemblyRef.XceedGrid, typeof( UITypeEditor ) )]
      public int RowHeightExpansionLimit
      {
         // Reads 0 when undefined, which the Description defines as no height limit.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionLimitPropertyKey ) )
               return (int)this.Properties[ GroupReportStyle.RowHeightExpansionLimitPropertyKey ];

            return 0;
         }
         // Validates first, so a negative limit throws before any comparison. An equal stored
         // value then returns without an event.
         set
         {
            if( value < 0 )
               throw new ArgumentOutOfRangeException( "RowHeightExpansionLimit", value, "RowHeightExpansionLimit must by greater than or equal to 0." );

            if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionLimitPropertyKey ) && ( (int)this.Properties[ GroupReportStyle.RowHeightExpansionLimitPropertyKey ] == value ) )
               return;
            this.Properties[ GroupReportStyle.RowHeightExpansionLimitPropertyKey ] = value;
            this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
         }
      }

      [Browsable( false )]
      public bool IsRowHeightExpansionLimitDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.RowHeightExpansionLimitPropertyKey );
         }
      }

      /// <summary>
      /// Clears the stored limit, so the getter returns 0 again, and notifies only when an entry
      /// was removed.
      /// </summary>
      public void ResetRowHeightExpansionLimit()
      {
         if( this.Properties.Contains( GroupReportStyle.RowHeightExpansionLimitPropertyKey ) )
         {
            this.Properties.Remove( GroupReportStyle.RowHeightExpansionLimitPropertyKey );
            this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
         }
      }

      [EditorBrowsable( EditorBrowsableState.Never )]
      [Browsable( false )]
      public bool ShouldSerializeRowHeightExpansionLimit()
      {
         return this.IsRowHeightExpansionLimitDefined;
      }

      #endregion RowHeightExpansionLimit Property

      #region SummaryRow Property

      /// <summary>
      /// Key for the nested style of the group's summary rows.
      /// </summary>
      private static readonly object SummaryRowPropertyKey = new object();

      [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
      [Description( "The report style of the SummaryRows contained in the group." )]
      [XmlIgnore]
      [Category( "Appearance" )]
      [EndUserBrowsable( false )]
      [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
      public SummaryRowReportStyle SummaryRow
      {
         // Lazily creates a SummaryRowReportStyle, not a plain RowReportStyle, so callers get
         // summary row settings. The first read stores it and marks it defined.
         get
         {
            if( this.Properties.Contains( GroupReportStyle.SummaryRowPropertyKey ) )
               return (SummaryRowReportStyle)this.Properties[ GroupReportStyle.SummaryRowPropertyKey ];

            SummaryRowReportStyle newReportStyle = new SummaryRowReportStyle();
            this.Properties[ GroupReportStyle.SummaryRowPropertyKey ] = newReportStyle;

            return newReportStyle;
         }
      }

      [Browsable( false )]
      public bool IsSummaryRowDefined
      {
         get
         {
            return this.Properties.Contains( GroupReportStyle.SummaryRowPropertyKey );
         }
      }

      /// <summary>
      /// Removes the summary row style without raising an event.
      /// </summary>
      public void ResetSummaryRow()
      {
         if( this.Properties.Contains( GroupReportStyle.SummaryRowPropertyKey ) )
            this.Properties.Remove( GroupReportStyle.SummaryRowPropertyKey );
      }

      /// <summary>
      /// XML proxy named SummaryRow. It is hidden from the property grid, the editor and designer
      /// serialization.
      /// </summary>
      [XmlElement( "SummaryRow" )]
      [Browsable( false )]
      [EditorBrowsable( EditorBrowsableState.Never )]
      [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
      public SummaryRowReportStyle XmlSummaryRow
      {
         // Returns the stored summary style whenever it is defined, even if empty, and null
         // otherwise so the element is omitted.
         get
         {
            if( !this.IsSummaryRowDefined )
               return null;
            else
               return this.SummaryRow;
         }
         // Null resets the summary style, and a non-null value is stored by reference without
         // passing through the lazy getter.
         set
         {
            if( value == null )
               this.ResetSummaryRow();
            else
               this.Properties[ GroupReportStyle.SummaryRowPropertyKey ] = value;
         }
      }

      #endregion SummaryRow Property
   }
}
