/*
 * Defines the report style for summary rows. It adds two optional border lines, drawn above and
 * below summary cells that have a statistical function. Each line lives in the inherited
 * Properties bag under a private static key and is created the first time it is read. Each border
 * is exposed twice: once for the designer and property grid, and once through an Xml* property
 * that XmlSerializer uses. The ShouldSerialize methods decide whether a border carries any
 * explicit setting worth persisting.
 */
using System;
using System.ComponentModel;
using Xceed.Grid.Reporting;
using Xceed.Grid.Reporting.Design;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Xceed.Grid.Reporting
{
   public class SummaryRowReportStyle : Xceed.Grid.Reporting.RowReportStyle
   {
      public SummaryRowReportStyle()
         : base()
      {
      }

      protected SummaryRowReportStyle( RowReportStyle summaryRowReportStyle )
         : base( summaryRowReportStyle )
      {
      }

      /// <summary>
      /// Copies through the protected constructor, so the base style decides what state the copy
      /// carries over.
      /// </summary>
      public override object Clone()
      {
         return new SummaryRowReportStyle( this );
      }

      [ Category( "Appearance" ) ]
      [ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
      [ TypeConverter( typeof( ReportLineConverter ) ) ]
      [ Description( "The report style of the top border of the summary cells which have a statistical function defined." ) ]
      [ EndUserDisplayName( "Line Above Summaries" ) ]
      [ XmlIgnore() ]
      public ReportLine StatFieldTopBorder
      {
         // Reading never returns null. On first access an empty ReportLine is stored in
         // Properties, so after that IsStatFieldTopBorderDefined is true even though nothing was
         // set on the line.
         get
         {
            if( this.Properties.Contains( StatFieldTopBorderPropertyKey ) == true )
               return ( ReportLine )this.Properties[ StatFieldTopBorderPropertyKey ];

            ReportLine line = new ReportLine();
            this.Properties[ StatFieldTopBorderPropertyKey ] = line;

            return line;
         }
      }

      /// <summary>
      /// True as soon as the getter has run once, not only when a value was assigned.
      /// </summary>
      [ Browsable( false ) ]
      public bool IsStatFieldTopBorderDefined
      {
         get
         {
            return this.Properties.Contains( StatFieldTopBorderPropertyKey );
         }
      }

      /// <summary>
      /// Removing the entry makes the next read create a fresh, empty line.
      /// </summary>
      public void ResetStatFieldTopBorder()
      {
         if( this.Properties.Contains( StatFieldTopBorderPropertyKey ) == true )
            this.Properties.Remove( StatFieldTopBorderPropertyKey );
      }

      /// <summary>
      /// Checks presence first, because reading the property would store an empty line. It then
      /// persists the border only if the line has a dash style, color or thickness set explicitly.
      /// </summary>
      private bool ShouldSerializeStatFieldTopBorder()
      {
         if( this.IsStatFieldTopBorderDefined == false )
             return false;

         ReportLine value = this.StatFieldTopBorder;
         return ( value.IsDashStyleDefined || value.IsForeColorDefined || value.IsThicknessDefined );
      }

      /// <summary>
      /// XmlSerializer sees the border only through this property. Returning null when nothing is
      /// set keeps empty borders out of the XML.
      /// </summary>
      [ XmlElement( "StatFieldTopBorder" ) ]
      [ Browsable( false ) ]
      [ EditorBrowsable( EditorBrowsableState.Never ) ]
      [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
      public ReportLine XmlStatFieldTopBorder
      {
         get
         {
             if( this.ShouldSerializeStatFieldTopBorder() == false )
                return null;

             return this.StatFieldTopBorder;
         }
         set
         {
            // A null value, such as one echoed back from an omitted border, clears the border
            // instead of storing null, which the getter's cast would return.
            if( value == null )
            {
               this.ResetStatFieldTopBorder();
               return;
            }

            // Stores the deserialized instance itself, so later changes to that object change this
            // style.
            this.Properties[ StatFieldTopBorderPropertyKey ] = value;
         }
      }

      [ Category( "Appearance" ) ]
      [ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
      [ TypeConverter( typeof( ReportLineConverter ) ) ]
      [ Description( "The report style of the bottom border of the summary cells which have a statistical function defined." ) ]
      [ EndUserDisplayName( "Line Below Summaries" ) ]
      [ XmlIgnore() ]
      public ReportLine StatFieldBottomBorder
      {
         // Same lazy creation as StatFieldTopBorder: the first read stores an empty ReportLine
         // under the bottom-border key.
         get
         {
            if( this.Properties.Contains( StatFieldBottomBorderPropertyKey ) == true )
               return ( ReportLine )this.Properties[ StatFieldBottomBorderPropertyKey ];

            ReportLine line = new ReportLine();
            this.Properties[ StatFieldBottomBorderPropertyKey ] = line;

            return line;
         }
      }

      [ Browsable( false ) ]
      public bool IsStatFieldBottomBorderDefined
      {
         get
         {
            return this.Properties.Contains( StatFieldBottomBorderPropertyKey );
         }
      }

      public void ResetStatFieldBottomBorder()
      {
         if( this.Properties.Contains( StatFieldBottomBorderPropertyKey ) == true )
            this.Properties.Remove( StatFieldBottomBorderPropertyKey );
      }

      /// <summary>
      /// As for the top border, presence is tested before the getter so the check does not create
      /// an entry.
      /// </summary>
      private bool ShouldSerializeStatFieldBottomBorder()
      {
         if( this.IsStatFieldBottomBorderDefined == false )
             return false;

         ReportLine value = this.StatFieldBottomBorder;
         return ( value.IsDashStyleDefined || value.IsForeColorDefined || value.IsThicknessDefined );
      }

      [ XmlElement( "StatFieldBottomBorder" ) ]
      [ Browsable( false ) ]
      [ EditorBrowsable( EditorBrowsableState.Never ) ]
      [ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
      public ReportLine XmlStatFieldBottomBorder
      {
         get
         {
             if( this.ShouldSerializeStatFieldBottomBorder() == false )
                return null;

            return this.StatFieldBottomBorder;
         }
         set
         {
             // Null clears the bottom border, so the getter afterwards yields a new empty line.
             if( value == null )
             {
                 this.ResetStatFieldBottomBorder();
                 return;
             }

             this.Properties[ StatFieldBottomBorderPropertyKey ] = value;
         }
      }

      /// <summary>
      /// Plain object instances act as identity keys shared by all instances. No other code can
      /// build an equal key, so entries in Properties cannot collide.
      /// </summary>
      private static readonly object StatFieldTopBorderPropertyKey = new object();
      private static readonly object StatFieldBottomBorderPropertyKey = new object();
   }
}
