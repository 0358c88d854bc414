/*
 * Holds the print settings for one group in a grid report: border lines, header, footer,
 * group-manager and summary row styles, collapse and keep-together flags, margins, page breaks and
 * row-height rules. Every setting lives in the inherited Properties store under its own private
 * static key, and a setting counts as defined only while its key is present there. Scalar settings
 * share one pattern: the getter returns the stored value or a default, the setter skips unchanged
 * values and raises a matching Changed event, Reset removes the key, and ShouldSerialize reports
 * presence. Nested styles are created on first read and stored, and each one has a hidden Xml twin
 * that gives XmlSerializer null when there is nothing to write.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Xceed.Grid.Reporting.Design;

namespace Xceed.Grid.Reporting
{
    /// <summary>
    /// No setting is kept in a field of its own; storing, defining and resetting all go through the
    /// inherited Properties store, so an Is*Defined check and the Properties.Contains check on the
    /// same key always agree.
    /// </summary>
    public class GroupReportStyle : GridElementReportStyle
    {
        // Constructor
        public GroupReportStyle()
        {
        }

        /// <summary>
        /// Copy constructor used by Clone; it only hands the source to the base constructor, so
        /// whatever copying of the Properties store takes place is done there.
        /// </summary>
        protected GroupReportStyle( GroupReportStyle groupReportStyle ) : base( groupReportStyle )
        {
        }

        /// <summary>
        /// Overrides Clone so that the copy has the derived type GroupReportStyle rather than the
        /// base type.
        /// </summary>
        public override Object Clone()
        {
            return new GroupReportStyle( this );
        }


        // TopBorder
        [XmlIgnore]
        [Category( "Appearance" )]
        [TypeConverter( typeof( ReportLineConverter ) )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Description( "The report style of the group's top border." )]
        [EndUserDisplayName( "Line Above" )]
        [EndUserGlobalBrowsable( false )]
        public ReportLine TopBorder
        {
            // Reading the border never returns null; an absent border is created with default
            // values and kept in the store.
            get
            {
                if( this.Properties.Contains( TopBorderPropertyKey ) )
                    return ( ReportLine )this.Properties[ TopBorderPropertyKey ];

                // The new line is stored before it is returned, so edits made through the returned
                // object, such as TopBorder.Thickness, persist and later reads return the same
                // instance.
                ReportLine topBorder = new ReportLine();
                this.Properties[ TopBorderPropertyKey ] = topBorder;

                return topBorder;
            }
        }

        /// <summary>
        /// This turns true after any read of TopBorder, even one that changes nothing, because the
        /// getter stores the line it creates.
        /// </summary>
        [Browsable( false )]
        public bool IsTopBorderDefined
        {
            get
            {
                return this.Properties.Contains( TopBorderPropertyKey );
            }
        }

        /// <summary>
        /// Removes the stored line without raising an event; the next read of TopBorder creates a
        /// fresh default line.
        /// </summary>
        public void ResetTopBorder()
        {
            if( this.Properties.Contains( TopBorderPropertyKey ) )
                this.Properties.Remove( TopBorderPropertyKey );
        }

        /// <summary>
        /// Writes the border only when the stored line has at least one of its three attributes
        /// set. For example, reading TopBorder once stores an empty line and IsTopBorderDefined
        /// becomes true, but none of IsDashStyleDefined, IsForeColorDefined or IsThicknessDefined
        /// is true, so this returns false and no TopBorder element is written.
        /// </summary>
        private bool ShouldSerializeTopBorder()
        {
            if( !IsTopBorderDefined )
                return false;

            // IsTopBorderDefined is already known to be true here, so this read returns the stored
            // line and does not create one.
            ReportLine topBorder = this.TopBorder;

            return ( topBorder.IsDashStyleDefined ||
                topBorder.IsForeColorDefined ||
                topBorder.IsThicknessDefined );
        }

        /// <summary>
        /// XML-only twin of TopBorder: the public property is marked XmlIgnore and has no setter,
        /// so XmlSerializer reads and writes the border through this property under the element
        /// name TopBorder, and its Hidden designer visibility keeps it out of designer-generated
        /// code.
        /// </summary>
        [XmlElement( "TopBorder" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ReportLine XmlTopBorder
        {
            get
            {
                // Returning null keeps XmlSerializer from writing the element, so a border with
                // nothing set leaves no trace in the XML.
                if( !this.ShouldSerializeTopBorder() )
                    return null;

                return this.TopBorder;
            }
            set
            {
                // A null value clears the border, so setting a null read back from the getter
                // removes any stored line.
                if( value == null )
                {
                    this.ResetTopBorder();
                }
                else
                {
                    // The given instance itself is stored, so the object built by the deserializer
                    // becomes the one TopBorder returns.
                    this.Properties[ TopBorderPropertyKey ] = value;
                }
            }
        }


        // BottomBorder
        [XmlIgnore]
        [Category( "Appearance" )]
        [TypeConverter( typeof( ReportLineConverter ) )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        [Description( "The report style of the group's bottom border." )]
        [EndUserDisplayName( "Line Below" )]
        [EndUserGlobalBrowsable( false )]
        public ReportLine BottomBorder
        {
            // Same lazy creation as TopBorder: the first read stores a default ReportLine, and
            // later reads return that same instance.
            get
            {
                if( this.Properties.Contains( BottomBorderPropertyKey ) )
                    return ( ReportLine )this.Properties[ BottomBorderPropertyKey ];

                ReportLine bottomBorder = new ReportLine();
                this.Properties[ BottomBorderPropertyKey ] = bottomBorder;

                return bottomBorder;
            }
        }

        /// <summary>
        /// True after any read of BottomBorder, because the getter stores the line it creates.
        /// </summary>
        [Browsable( false )]
        public bool IsBottomBorderDefined
        {
            get
            {
                return this.Properties.Contains( BottomBorderPropertyKey );
            }
        }

        /// <summary>
        /// Clears the stored line without raising an event; the next read builds a new default one.
        /// </summary>
        public void ResetBottomBorder()
        {
            if( this.Properties.Contains( BottomBorderPropertyKey ) )
                this.Properties.Remove( BottomBorderPropertyKey );
        }

        /// <summary>
        /// Writes the bottom border only when its stored line has a dash style, fore color or
        /// thickness set; a line created just by reading is skipped.
        /// </summary>
        private bool ShouldSerializeBottomBorder()
        {
            if( !IsBottomBorderDefined )
                return false;

            ReportLine bottomBorder = this.BottomBorder;

            return ( bottomBorder.IsDashStyleDefined ||
                bottomBorder.IsForeColorDefined ||
                bottomBorder.IsThicknessDefined );
        }

        /// <summary>
        /// XML-only twin of BottomBorder, written under the element name BottomBorder and hidden
        /// from the designer and the property grid.
        /// </summary>
        [XmlElement( "BottomBorder" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ReportLine XmlBottomBorder
        {
            get
            {
                // Null here makes XmlSerializer leave the BottomBorder element out.
                if( !this.ShouldSerializeBottomBorder() )
                    return null;

                return this.BottomBorder;
            }
            set
            {
                // Null clears the stored line; any other value is stored as the same instance.
                if( value == null )
                {
                    this.ResetBottomBorder();
                }
                else
                {
                    this.Properties[ BottomBorderPropertyKey ] = value;
                }
            }
        }


        // Collapsed
        [Category( "Appearance" )]
        [Description( "Indicates if the group is collapsed when it is printed in the report." )]
        [EndUserGlobalBrowsable( false )]
        public bool Collapsed
        {
            // An absent key reads as false, so a new style is never collapsed.
            get
            {
                return ( this.Properties.Contains( CollapsedPropertyKey ) &&
                    ( bool )this.Properties[ CollapsedPropertyKey ] );
            }
            set
            {
                // The short-cut applies only when a value is already stored. For example, on a new
                // style, Collapsed = false stores false, raises CollapsedChanged and makes
                // IsCollapsedDefined true even though the value read was already false; a second
                // Collapsed = false then returns here with no event.
                if( this.Properties.Contains( CollapsedPropertyKey ) &&
                    ( bool )this.Properties[ CollapsedPropertyKey ] == value )
                    return;

                this.Properties[ CollapsedPropertyKey ] = value;
                this.OnCollapsedChanged( EventArgs.Empty );
            }
        }

        [Browsable( false )]
        public bool IsCollapsedDefined
        {
            get
            {
                return this.Properties.Contains( CollapsedPropertyKey );
            }
        }

        /// <summary>
        /// The event is raised only when a stored value was actually removed, so resetting an
        /// undefined value stays silent.
        /// </summary>
        public void ResetCollapsed()
        {
            if( this.Properties.Contains( CollapsedPropertyKey ) )
            {
                this.Properties.Remove( CollapsedPropertyKey );
                this.OnCollapsedChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, not by value, so an explicitly stored false is written
        /// while an absent value is not.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeCollapsed()
        {
            return this.IsCollapsedDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the Collapsed property is changed" )]
        public event EventHandler CollapsedChanged;

        /// <summary>
        /// Raises CollapsedChanged with this style as the sender; a derived class can override this
        /// to react before or instead of the handlers.
        /// </summary>
        protected virtual void OnCollapsedChanged( EventArgs e )
        {
            if( this.CollapsedChanged != null )
                this.CollapsedChanged( this, e );
        }


        // FooterRow
        [XmlIgnore]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "The report style of the rows contained in a group's FooterRows section." )]
        [EndUserBrowsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public RowReportStyle FooterRow
        {
            // Unlike Collapsed, this has no default value to fall back on: the first read creates
            // an empty RowReportStyle and stores it for later reads.
            get
            {
                if( this.Properties.Contains( FooterRowPropertyKey ) )
                    return ( RowReportStyle )this.Properties[ FooterRowPropertyKey ];

                RowReportStyle footerRow = new RowReportStyle();
                this.Properties[ FooterRowPropertyKey ] = footerRow;

                return footerRow;
            }
        }

        /// <summary>
        /// True after any read of FooterRow, because the getter stores the style it creates.
        /// </summary>
        [Browsable( false )]
        public bool IsFooterRowDefined
        {
            get
            {
                return this.Properties.Contains( FooterRowPropertyKey );
            }
        }

        /// <summary>
        /// Removes the stored footer style without raising an event; the next read creates a new
        /// empty one.
        /// </summary>
        public void ResetFooterRow()
        {
            if( this.Properties.Contains( FooterRowPropertyKey ) )
                this.Properties.Remove( FooterRowPropertyKey );
        }

        /// <summary>
        /// XML-only twin of FooterRow, under the element name FooterRow and hidden from the
        /// designer.
        /// </summary>
        [XmlElement( "FooterRow" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public RowReportStyle XmlFooterRow
        {
            get
            {
                // Unlike the border twins, this checks only that the style is stored, not whether
                // anything inside it is set, so a footer style created just by reading FooterRow
                // is still written.
                if( !this.IsFooterRowDefined )
                    return null;

                return this.FooterRow;
            }
            set
            {
                if( value == null )
                {
                    this.ResetFooterRow();
                }
                else
                {
                    // The deserialized instance itself is stored, and FooterRow returns it from
                    // then on.
                    this.Properties[ FooterRowPropertyKey ] = value;
                }
            }
        }


        // HeaderRow
        [XmlIgnore]
        [Category( "Appearance" )]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "The report style of the rows contained in a group's HeaderRows section." )]
        [EndUserBrowsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public RowReportStyle HeaderRow
        {
            // Created and stored on first read, so HeaderRow.SomeSetting = x edits the style kept
            // in this object and not a temporary copy.
            get
            {
                if( this.Properties.Contains( HeaderRowPropertyKey ) )
                    return ( RowReportStyle )this.Properties[ HeaderRowPropertyKey ];

                RowReportStyle headerRow = new RowReportStyle();
                this.Properties[ HeaderRowPropertyKey ] = headerRow;

                return headerRow;
            }
        }

        /// <summary>
        /// True once HeaderRow has been read or set through XmlHeaderRow.
        /// </summary>
        [Browsable( false )]
        public bool IsHeaderRowDefined
        {
            get
            {
                return this.Properties.Contains( HeaderRowPropertyKey );
            }
        }

        /// <summary>
        /// Removes the stored header style without raising an event.
        /// </summary>
        public void ResetHeaderRow()
        {
            if( this.Properties.Contains( HeaderRowPropertyKey ) )
                this.Properties.Remove( HeaderRowPropertyKey );
        }

        [XmlElement( "HeaderRow" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public RowReportStyle XmlHeaderRow
        {
            get
            {
                // Any stored header style is written, empty or not; only an absent one is skipped.
                if( !this.IsHeaderRowDefined )
                    return null;

                return this.HeaderRow;
            }
            set
            {
                // Null clears the header style; a non-null value replaces the stored instance.
                if( value == null )
                {
                    this.ResetHeaderRow();
                }
                else
                {
                    this.Properties[ HeaderRowPropertyKey ] = value;
                }
            }
        }


        // GroupManagerRow
        [XmlIgnore]
        [Category( "Appearance" )]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "The report style of the GroupManagerRows contained in the group." )]
        [EndUserBrowsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public RowReportStyle GroupManagerRow
        {
            // Created and stored on first read; later reads return the same instance.
            get
            {
                if( this.Properties.Contains( GroupManagerRowPropertyKey ) )
                    return ( RowReportStyle )this.Properties[ GroupManagerRowPropertyKey ];

                RowReportStyle groupManagerRow = new RowReportStyle();
                this.Properties[ GroupManagerRowPropertyKey ] = groupManagerRow;

                return groupManagerRow;
            }
        }

        /// <summary>
        /// True once GroupManagerRow has been read or set through XmlGroupManagerRow.
        /// </summary>
        [Browsable( false )]
        public bool IsGroupManagerRowDefined
        {
            get
            {
                return this.Properties.Contains( GroupManagerRowPropertyKey );
            }
        }

        /// <summary>
        /// Clears the stored style without raising an event.
        /// </summary>
        public void ResetGroupManagerRow()
        {
            if( this.Properties.Contains( GroupManagerRowPropertyKey ) )
                this.Properties.Remove( GroupManagerRowPropertyKey );
        }

        [XmlElement( "GroupManagerRow" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public RowReportStyle XmlGroupManagerRow
        {
            get
            {
                // As with the other row styles, presence alone decides whether the element is
                // written.
                if( !this.IsGroupManagerRowDefined )
                    return null;

                return this.GroupManagerRow;
            }
            set
            {
                // Null clears the style; otherwise the given instance becomes the stored one.
                if( value == null )
                {
                    this.ResetGroupManagerRow();
                }
                else
                {
                    this.Properties[ GroupManagerRowPropertyKey ] = value;
                }
            }
        }


        // KeepTogether
        [Category( "Appearance" )]
        [Description( "Indicates if the content of the group should be kept together when it is printed in a report." )]
        [EndUserDisplayName( "Avoid Splitting Groups" )]
        [EndUserGlobalBrowsable( false )]
        public bool KeepTogether
        {
            // An absent value falls back to DefaultKeepTogether, which is virtual, so a derived
            // style can change what an undefined value reads as.
            get
            {
                if( this.Properties.Contains( KeepTogetherPropertyKey ) )
                    return ( bool )this.Properties[ KeepTogetherPropertyKey ];

                return this.DefaultKeepTogether;
            }
            set
            {
                // The short-cut needs a stored value. For example, on a new style KeepTogether =
                // false stores false and raises KeepTogetherChanged even though the default
                // already read false.
                if( this.Properties.Contains( KeepTogetherPropertyKey ) &&
                    ( bool )this.Properties[ KeepTogetherPropertyKey ] == value )
                    return;

                this.Properties[ KeepTogetherPropertyKey ] = value;
                this.OnKeepTogetherChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// The value used when KeepTogether is not defined; it is false in this class.
        /// </summary>
        protected virtual bool DefaultKeepTogether
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True once KeepTogether has been set, even when it was set to the default value.
        /// </summary>
        [Browsable( false )]
        public bool IsKeepTogetherDefined
        {
            get
            {
                return this.Properties.Contains( KeepTogetherPropertyKey );
            }
        }

        /// <summary>
        /// Raises KeepTogetherChanged only when a stored value was removed; afterwards KeepTogether
        /// reads DefaultKeepTogether.
        /// </summary>
        public void ResetKeepTogether()
        {
            if( this.Properties.Contains( KeepTogetherPropertyKey ) )
            {
                this.Properties.Remove( KeepTogetherPropertyKey );
                this.OnKeepTogetherChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit false is written and an absent value is
        /// not.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeKeepTogether()
        {
            return this.IsKeepTogetherDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the KeepTogether property is changed" )]
        public event EventHandler KeepTogetherChanged;

        /// <summary>
        /// Raises KeepTogetherChanged with this style as the sender.
        /// </summary>
        protected virtual void OnKeepTogetherChanged( EventArgs e )
        {
            if( this.KeepTogetherChanged != null )
                this.KeepTogetherChanged( this, e );
        }


        // MarginWidth
        [Browsable( false )]
        [Obsolete( "The MarginWidth property is obsolete and has been replaced by the SideMarginWidth property." )]
        [Category( "Appearance" )]
        [Description( "The width of the group's margin, in hundredths of an inch." )]
        [EndUserDisplayName( "Left Margin Width" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public int MarginWidth
        {
            // Obsolete alias with no storage of its own: reads and writes go straight to
            // SideMarginWidth, so both names always show the same value and share its default and
            // its range check.
            get
            {
                return this.SideMarginWidth;
            }
            set
            {
                this.SideMarginWidth = value;
            }
        }

        /// <summary>
        /// Mirrors IsSideMarginWidthDefined, because the alias shares that key.
        /// </summary>
        [Browsable( false )]
        [Obsolete( "The IsMarginWidthDefined property is obsolete and has been replaced by the IsSideMarginWidthDefined property." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool IsMarginWidthDefined
        {
            get
            {
                return this.IsSideMarginWidthDefined;
            }
        }

        /// <summary>
        /// Forwards to ResetSideMarginWidth, which removes the shared key.
        /// </summary>
        [Browsable( false )]
        [Obsolete( "The ResetMarginWidth method is obsolete and has been replaced by the ResetSideMarginWidth method." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public void ResetMarginWidth()
        {
            this.ResetSideMarginWidth();
        }

        /// <summary>
        /// Gives the same answer as ShouldSerializeSideMarginWidth, since both look at the shared
        /// key.
        /// </summary>
        [Browsable( false )]
        [Obsolete( "The ShouldSerializeMarginWidth method is obsolete and has been replaced by the ShouldSerializeSideMarginWidth method." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeMarginWidth()
        {
            return this.IsSideMarginWidthDefined;
        }

        [Browsable( false )]
        [Obsolete( "The MarginWidthChanged event is obsolete and has been replaced by the SideMarginWidthChanged event." )]
        [Category( "Property Changed" )]
        [Description( "Raised when the value of the MarginWidth property is changed" )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public event EventHandler MarginWidthChanged;

        /// <summary>
        /// Raised from the SideMarginWidth setter, so handlers on the obsolete event still hear
        /// about new margin values.
        /// </summary>
        [Obsolete( "The OnMarginWidthChanged method is obsolete and has been replaced by the OnSideMarginWidthChanged method." )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        protected virtual void OnMarginWidthChanged( EventArgs e )
        {
            if( this.MarginWidthChanged != null )
                this.MarginWidthChanged( this, e );
        }


        // SideMarginWidth
        [Category( "Appearance" )]
        [Description( "The width of the group's side margin, in hundredths of an inch." )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        [EndUserGlobalBrowsable( false )]
        [EndUserDisplayName( "Left Margin Width" )]
        public int SideMarginWidth
        {
            // A style with no stored value reads 10, in the hundredths-of-an-inch unit the
            // description gives, and this default is not virtual.
            get
            {
                if( this.Properties.Contains( SideMarginWidthPropertyKey ) )
                    return ( int )this.Properties[ SideMarginWidthPropertyKey ];

                return 10;
            }
            set
            {
                // The equality short-cut runs before the range check. The setter itself never
                // stores a negative value, so a negative value still ends in the exception below.
                if( this.Properties.Contains( SideMarginWidthPropertyKey ) &&
                    ( int )this.Properties[ SideMarginWidthPropertyKey ] == value )
                    return;

                // Zero is allowed and means no side margin; any value below zero throws before the
                // store is changed.
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "SideMarginWidth", value, "SideMarginWidth must be greater than or equal to zero." );

                this.Properties[ SideMarginWidthPropertyKey ] = value;
                // The obsolete event is raised first and SideMarginWidthChanged second, and both
                // fire on each real change, including one made through MarginWidth.
                this.OnMarginWidthChanged( EventArgs.Empty );
                this.OnSideMarginWidthChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once SideMarginWidth or MarginWidth has been set, since both use one key.
        /// </summary>
        [Browsable( false )]
        public bool IsSideMarginWidthDefined
        {
            get
            {
                return this.Properties.Contains( SideMarginWidthPropertyKey );
            }
        }

        /// <summary>
        /// Raises SideMarginWidthChanged only when a stored value was removed; afterwards the width
        /// reads the default of 10.
        /// </summary>
        public void ResetSideMarginWidth()
        {
            if( this.Properties.Contains( SideMarginWidthPropertyKey ) )
            {
                this.Properties.Remove( SideMarginWidthPropertyKey );
                this.OnSideMarginWidthChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicitly stored 10 is written even though it
        /// equals the default.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeSideMarginWidth()
        {
            return this.IsSideMarginWidthDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the SideMarginWidth property is changed" )]
        public event EventHandler SideMarginWidthChanged;

        /// <summary>
        /// Raises SideMarginWidthChanged with this style as the sender.
        /// </summary>
        protected virtual void OnSideMarginWidthChanged( EventArgs e )
        {
            if( this.SideMarginWidthChanged != null )
                this.SideMarginWidthChanged( this, e );
        }


        // TopMargin
        [Category( "Appearance" )]
        [Description( "The height of the group's top margin, in hundredths of an inch." )]
        [EndUserDisplayName( "Margin Above" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        [EndUserGlobalBrowsable( false )]
        public int TopMargin
        {
            // An absent value falls back to the virtual DefaultTopMargin.
            get
            {
                if( this.Properties.Contains( TopMarginPropertyKey ) )
                    return ( int )this.Properties[ TopMarginPropertyKey ];

                return this.DefaultTopMargin;
            }
            set
            {
                // The short-cut needs a stored value, so the first assignment always stores and
                // raises TopMarginChanged, even when it matches the default.
                if( this.Properties.Contains( TopMarginPropertyKey ) &&
                    ( int )this.Properties[ TopMarginPropertyKey ] == value )
                    return;

                // Zero is allowed; a negative value throws and leaves the stored value as it was.
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "TopMargin", value, "TopMargin must be greater than or equal to zero." );

                this.Properties[ TopMarginPropertyKey ] = value;
                this.OnTopMarginChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once TopMargin has been set, even to the default value.
        /// </summary>
        [Browsable( false )]
        public bool IsTopMarginDefined
        {
            get
            {
                return this.Properties.Contains( TopMarginPropertyKey );
            }
        }

        /// <summary>
        /// The value TopMargin reads while undefined; zero here, and a derived style can override
        /// it.
        /// </summary>
        protected virtual int DefaultTopMargin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Raises TopMarginChanged only when a stored value was removed, after which
        /// DefaultTopMargin applies again.
        /// </summary>
        public void ResetTopMargin()
        {
            if( this.Properties.Contains( TopMarginPropertyKey ) )
            {
                this.Properties.Remove( TopMarginPropertyKey );
                this.OnTopMarginChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit zero is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeTopMargin()
        {
            return this.IsTopMarginDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the TopMargin property is changed" )]
        public event EventHandler TopMarginChanged;

        /// <summary>
        /// Raises TopMarginChanged with this style as the sender.
        /// </summary>
        protected virtual void OnTopMarginChanged( EventArgs e )
        {
            if( this.TopMarginChanged != null )
                this.TopMarginChanged( this, e );
        }


        // BottomMargin
        [Category( "Appearance" )]
        [Description( "The height of the group's bottom margin, in hundredths of an inch." )]
        [EndUserDisplayName( "Margin Below" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        [EndUserGlobalBrowsable( false )]
        public int BottomMargin
        {
            // An absent value falls back to the virtual DefaultBottomMargin.
            get
            {
                if( this.Properties.Contains( BottomMarginPropertyKey ) )
                    return ( int )this.Properties[ BottomMarginPropertyKey ];

                return this.DefaultBottomMargin;
            }
            set
            {
                // The short-cut applies only to an already stored value; a first assignment always
                // stores and raises the event.
                if( this.Properties.Contains( BottomMarginPropertyKey ) &&
                    ( int )this.Properties[ BottomMarginPropertyKey ] == value )
                    return;

                // Zero is allowed; a negative value throws before anything is stored.
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "BottomMargin", value, "BottomMargin must be greater than or equal to zero." );

                this.Properties[ BottomMarginPropertyKey ] = value;
                this.OnBottomMarginChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once BottomMargin has been set, even to the default value.
        /// </summary>
        [Browsable( false )]
        public bool IsBottomMarginDefined
        {
            get
            {
                return this.Properties.Contains( BottomMarginPropertyKey );
            }
        }

        /// <summary>
        /// The value BottomMargin reads while undefined; zero here, open to override.
        /// </summary>
        protected virtual int DefaultBottomMargin
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The event fires only when a stored value was removed.
        /// </summary>
        public void ResetBottomMargin()
        {
            if( this.Properties.Contains( BottomMarginPropertyKey ) )
            {
                this.Properties.Remove( BottomMarginPropertyKey );
                this.OnBottomMarginChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit zero is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeBottomMargin()
        {
            return this.IsBottomMarginDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the BottomMargin property is changed" )]
        public event EventHandler BottomMarginChanged;

        /// <summary>
        /// Raises BottomMarginChanged with this style as the sender.
        /// </summary>
        protected virtual void OnBottomMarginChanged( EventArgs e )
        {
            if( this.BottomMarginChanged != null )
                this.BottomMarginChanged( this, e );
        }


        // PageBreak
        [Category( "Appearance" )]
        [Description( "Indicates when a page break should be applied." )]
        [EndUserDisplayName( "Insert Page Breaks" )]
        [EndUserGlobalBrowsable( false )]
        public PageBreak PageBreak
        {
            // An absent value falls back to the virtual DefaultPageBreak.
            get
            {
                if( this.Properties.Contains( PageBreakPropertyKey ) )
                    return ( PageBreak )this.Properties[ PageBreakPropertyKey ];

                return this.DefaultPageBreak;
            }
            set
            {
                // The value is not range-checked, so any PageBreak value, named or not, is stored
                // as given; a first assignment always raises the event.
                if( this.Properties.Contains( PageBreakPropertyKey ) &&
                    ( PageBreak )this.Properties[ PageBreakPropertyKey ] == value )
                    return;

                this.Properties[ PageBreakPropertyKey ] = value;
                this.OnPageBreakChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// PageBreak.None is what an undefined PageBreak reads as in this class; derived styles can
        /// override it.
        /// </summary>
        protected virtual PageBreak DefaultPageBreak
        {
            get
            {
                return PageBreak.None;
            }
        }

        /// <summary>
        /// True once PageBreak has been set, even to None.
        /// </summary>
        [Browsable( false )]
        public bool IsPageBreakDefined
        {
            get
            {
                return this.Properties.Contains( PageBreakPropertyKey );
            }
        }

        /// <summary>
        /// Raises PageBreakChanged only when a stored value was removed.
        /// </summary>
        public void ResetPageBreak()
        {
            if( this.Properties.Contains( PageBreakPropertyKey ) )
            {
                this.Properties.Remove( PageBreakPropertyKey );
                this.OnPageBreakChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit None is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializePageBreak()
        {
            return this.IsPageBreakDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the PageBreak property is changed" )]
        public event EventHandler PageBreakChanged;

        /// <summary>
        /// Raises PageBreakChanged with this style as the sender.
        /// </summary>
        protected virtual void OnPageBreakChanged( EventArgs e )
        {
            if( this.PageBreakChanged != null )
                this.PageBreakChanged( this, e );
        }


        // RowHeight
        [Category( "Appearance" )]
        [Description( "The height in hundredths of an inch of the rows contained in the group. If set to 0, automatically sized to the row content." )]
        [EndUserDisplayName( "Row Height" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        public int RowHeight
        {
            // An absent value reads 0, which the description defines as sizing rows to their
            // content.
            get
            {
                if( this.Properties.Contains( RowHeightPropertyKey ) )
                    return ( int )this.Properties[ RowHeightPropertyKey ];

                return 0;
            }
            set
            {
                // Here the range check comes before the equality short-cut, so a negative value
                // always throws, whatever is stored.
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "RowHeight", value, "RowHeight must be greater than or equal to zero." );

                // Only a stored value can short-cut; setting 0 on a new style stores it and raises
                // RowHeightChanged even though 0 was already being read.
                if( this.Properties.Contains( RowHeightPropertyKey ) &&
                    ( int )this.Properties[ RowHeightPropertyKey ] == value )
                    return;

                this.Properties[ RowHeightPropertyKey ] = value;
                this.OnRowHeightChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once RowHeight has been set, even to 0.
        /// </summary>
        [Browsable( false )]
        public bool IsRowHeightDefined
        {
            get
            {
                return this.Properties.Contains( RowHeightPropertyKey );
            }
        }

        /// <summary>
        /// Raises RowHeightChanged only when a stored value was removed; afterwards RowHeight reads
        /// 0.
        /// </summary>
        public void ResetRowHeight()
        {
            if( this.Properties.Contains( RowHeightPropertyKey ) )
            {
                this.Properties.Remove( RowHeightPropertyKey );
                this.OnRowHeightChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit 0 is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeRowHeight()
        {
            return this.IsRowHeightDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the RowHeight property is changed" )]
        public event EventHandler RowHeightChanged;

        /// <summary>
        /// Raises RowHeightChanged with this style as the sender.
        /// </summary>
        protected virtual void OnRowHeightChanged( EventArgs e )
        {
            if( this.RowHeightChanged != null )
                this.RowHeightChanged( this, e );
        }


        // RowHeightExpansion
        [Category( "Appearance" )]
        [Description( "Indicates how the height of the rows in the group expands to their content." )]
        [EndUserDisplayName( "Row Height Expansion" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        public RowHeightExpansion RowHeightExpansion
        {
            // An absent value reads RowHeightExpansion.NeverExpand; this default is fixed here
            // rather than supplied by a virtual member.
            get
            {
                if( this.Properties.Contains( RowHeightExpansionPropertyKey ) )
                    return ( RowHeightExpansion )this.Properties[ RowHeightExpansionPropertyKey ];

                return RowHeightExpansion.NeverExpand;
            }
            set
            {
                // The enum value is stored without a range check; the first assignment always
                // stores and raises the event.
                if( this.Properties.Contains( RowHeightExpansionPropertyKey ) &&
                    ( RowHeightExpansion )this.Properties[ RowHeightExpansionPropertyKey ] == value )
                    return;

                this.Properties[ RowHeightExpansionPropertyKey ] = value;
                this.OnRowHeightExpansionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once RowHeightExpansion has been set, even to NeverExpand.
        /// </summary>
        [Browsable( false )]
        public bool IsRowHeightExpansionDefined
        {
            get
            {
                return this.Properties.Contains( RowHeightExpansionPropertyKey );
            }
        }

        /// <summary>
        /// Raises RowHeightExpansionChanged only when a stored value was removed.
        /// </summary>
        public void ResetRowHeightExpansion()
        {
            if( this.Properties.Contains( RowHeightExpansionPropertyKey ) )
            {
                this.Properties.Remove( RowHeightExpansionPropertyKey );
                this.OnRowHeightExpansionChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit NeverExpand is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeRowHeightExpansion()
        {
            return this.IsRowHeightExpansionDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the RowHeightExpansion property is changed" )]
        public event EventHandler RowHeightExpansionChanged;

        /// <summary>
        /// Raises RowHeightExpansionChanged with this style as the sender.
        /// </summary>
        protected virtual void OnRowHeightExpansionChanged( EventArgs e )
        {
            if( this.RowHeightExpansionChanged != null )
                this.RowHeightExpansionChanged( this, e );
        }


        // RowHeightExpansionLimit
        [Category( "Appearance" )]
        [Description( "The height limit, in hundredths of an inch, of the rows contained in the group. A value of 0 indicates there is no height limit." )]
        [EndUserDisplayName( "Row Height Expansion Limit" )]
        [Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) )]
        public int RowHeightExpansionLimit
        {
            // An absent value reads 0, which the description defines as no height limit.
            get
            {
                if( this.Properties.Contains( RowHeightExpansionLimitPropertyKey ) )
                    return ( int )this.Properties[ RowHeightExpansionLimitPropertyKey ];

                return 0;
            }
            set
            {
                // As with RowHeight, the range check runs first, so a negative limit always throws
                // and leaves the store unchanged.
                if( value < 0 )
                    throw new ArgumentOutOfRangeException( "RowHeightExpansionLimit", value, "RowHeightExpansionLimit must by greater than or equal to 0." );

                // The short-cut needs a stored value; a first assignment of 0 still stores it and
                // raises the event.
                if( this.Properties.Contains( RowHeightExpansionLimitPropertyKey ) &&
                    ( int )this.Properties[ RowHeightExpansionLimitPropertyKey ] == value )
                    return;

                this.Properties[ RowHeightExpansionLimitPropertyKey ] = value;
                this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// True once the limit has been set, even to 0.
        /// </summary>
        [Browsable( false )]
        public bool IsRowHeightExpansionLimitDefined
        {
            get
            {
                return this.Properties.Contains( RowHeightExpansionLimitPropertyKey );
            }
        }

        /// <summary>
        /// Raises RowHeightExpansionLimitChanged only when a stored value was removed.
        /// </summary>
        public void ResetRowHeightExpansionLimit()
        {
            if( this.Properties.Contains( RowHeightExpansionLimitPropertyKey ) )
            {
                this.Properties.Remove( RowHeightExpansionLimitPropertyKey );
                this.OnRowHeightExpansionLimitChanged( EventArgs.Empty );
            }
        }

        /// <summary>
        /// Serialization goes by presence, so an explicit 0 is written.
        /// </summary>
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool ShouldSerializeRowHeightExpansionLimit()
        {
            return this.IsRowHeightExpansionLimitDefined;
        }

        [Category( "Property Changed" )]
        [Description( "Raised when the value of the RowHeightExpansionLimit property is changed" )]
        public event EventHandler RowHeightExpansionLimitChanged;

        /// <summary>
        /// Raises RowHeightExpansionLimitChanged with this style as the sender.
        /// </summary>
        protected virtual void OnRowHeightExpansionLimitChanged( EventArgs e )
        {
            if( this.RowHeightExpansionLimitChanged != null )
                this.RowHeightExpansionLimitChanged( this, e );
        }


        // SummaryRow
        [XmlIgnore]
        [Category( "Appearance" )]
        [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
        [Description( "The report style of the SummaryRows contained in the group." )]
        [EndUserBrowsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
        public SummaryRowReportStyle SummaryRow
        {
            // Created as an empty SummaryRowReportStyle on first read and stored, so edits through
            // the returned object persist.
            get
            {
                if( this.Properties.Contains( SummaryRowPropertyKey ) )
                    return ( SummaryRowReportStyle )this.Properties[ SummaryRowPropertyKey ];

                SummaryRowReportStyle summaryRow = new SummaryRowReportStyle();
                this.Properties[ SummaryRowPropertyKey ] = summaryRow;

                return summaryRow;
            }
        }

        /// <summary>
        /// True once SummaryRow has been read or set through XmlSummaryRow.
        /// </summary>
        [Browsable( false )]
        public bool IsSummaryRowDefined
        {
            get
            {
                return this.Properties.Contains( SummaryRowPropertyKey );
            }
        }

        /// <summary>
        /// Removes the stored summary style without raising an event.
        /// </summary>
        public void ResetSummaryRow()
        {
            if( this.Properties.Contains( SummaryRowPropertyKey ) )
                this.Properties.Remove( SummaryRowPropertyKey );
        }

        /// <summary>
        /// XML-only twin of SummaryRow, under the element name SummaryRow and hidden from the
        /// designer.
        /// </summary>
        [XmlElement( "SummaryRow" )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public SummaryRowReportStyle XmlSummaryRow
        {
            get
            {
                // Presence alone decides whether the element is written; the contents of the
                // stored style are not checked.
                if( !this.IsSummaryRowDefined )
                    return null;

                return this.SummaryRow;
            }
            set
            {
                // Null clears the summary style; any other value is stored as the same instance.
                if( value == null )
                {
                    this.ResetSummaryRow();
                }
                else
                {
                    this.Properties[ SummaryRowPropertyKey ] = value;
                }
            }
        }

        /// <summary>
        /// Each key is a distinct object compared by identity, so two keys can never collide, and
        /// because the keys are static every GroupReportStyle instance uses the same key for the
        /// same setting.
        /// </summary>
        private static readonly object TopBorderPropertyKey = new object();
        private static readonly object BottomBorderPropertyKey = new object();
        private static readonly object CollapsedPropertyKey = new object();
        private static readonly object FooterRowPropertyKey = new object();
        private static readonly object HeaderRowPropertyKey = new object();
        private static readonly object GroupManagerRowPropertyKey = new object();
        private static readonly object KeepTogetherPropertyKey = new object();
        private static readonly object SideMarginWidthPropertyKey = new object();
        private static readonly object TopMarginPropertyKey = new object();
        private static readonly object BottomMarginPropertyKey = new object();
        private static readonly object PageBreakPropertyKey = new object();
        private static readonly object RowHeightPropertyKey = new object();
        private static readonly object RowHeightExpansionPropertyKey = new object();
        private static readonly object RowHeightExpansionLimitPropertyKey = new object();
        private static readonly object SummaryRowPropertyKey = new object();
    }
}
