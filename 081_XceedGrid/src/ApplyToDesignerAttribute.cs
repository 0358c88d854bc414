using System;

namespace Xceed.Grid
{
   /// <summary>
   /// Used to indicate whether a specific property should be used by the
   /// designer, or not.
   /// </summary>
   [AttributeUsage( AttributeTargets.Property, Inherited = true, AllowMultiple = false )]
   public sealed class ApplyToDesignerAttribute : Attribute
   {
      private readonly bool m_apply;

      /// <summary>
      /// Initializes a new instance of the <see cref="ApplyToDesignerAttribute"/> class.
      /// </summary>
      /// <param name="apply"><see langword="true"/> if the property should be used by the
      /// designer; otherwise, <see langword="false"/>.</param>
      public ApplyToDesignerAttribute( bool apply )
      {
         // Stored once and only readable through ApplyToDesigner, so a shared instance such as Yes
         // or No cannot be altered by any user.
         m_apply = apply;
      }

      /// <summary>
      /// Gets a value indicating whether the property should be used by the
      /// designer.
      /// </summary>
      /// <value><see langword="true"/> if the property should be used by
      /// the designer; otherwise, <see langword="false"/>.</value>
      public bool ApplyToDesigner
      {
         // Read by code that inspects property attributes; the attribute only marks a property and
         // does nothing by itself.
         get
         {
            return m_apply;
         }
      }

      /// <summary>
      /// Indicates that the property should be used by the designer.
      /// </summary>
      public static readonly ApplyToDesignerAttribute Yes =
        new ApplyToDesignerAttribute( true );

      /// <summary>
      /// Indicates that the property should not be used by the designer.
      /// </summary>
      public static readonly ApplyToDesignerAttribute No =
        new ApplyToDesignerAttribute( false );
   }
}
