/*
 * Chooses which property-grid editor to use for a property's type, and reads attributes from
 * property descriptors. CreateEditor runs through an ordered chain of type tests: built-in value
 * types and their nullable forms, then types matched by exact type or by simple type name, then
 * enums, then collection element types, and finally a fallback based on the type converter. The
 * first test that matches decides the editor, so the order matters wherever two tests could both
 * match. The attribute helpers return the first attribute of the requested kind, or null.
 */
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using RecipeEditor.Objects.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using WPFHelpers.Collections;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors;

namespace PropertyEditors
{
    /// <summary>
    /// Holds no state, so every method is static and can be called in any order.
    /// </summary>
    internal class EditorFactory
    {
        /// <summary>
        /// Throws InvalidCastException if descriptor is not a MemberDescriptor. When a descriptor
        /// has several attributes of TAttribute, only the first in collection order is returned,
        /// and null is returned when it has none.
        /// </summary>
        internal static TAttribute GetAttribute<TAttribute>(object descriptor) where TAttribute : Attribute
        {
            return ((MemberDescriptor)descriptor).Attributes.OfType<TAttribute>().FirstOrDefault();
        }
        /// <summary>
        /// Gives the same result as GetAttribute&lt;ExpandableObjectAttribute&gt;(descriptor).
        /// </summary>
        internal static ExpandableObjectAttribute GetExpandableAttribute(object descriptor)
        {
            return ((MemberDescriptor)descriptor).Attributes.OfType<ExpandableObjectAttribute>().FirstOrDefault();
        }
        /// <summary>
        /// typeConverter is typed as object and cast to TypeConverter only in the final fallback,
        /// and only when it is not null. A null propertyType gets through the typeof comparisons
        /// but throws at the first Name check.
        /// </summary>
        internal static ITypeEditor CreateEditor(Type propertyType, object typeConverter)
        {
            ITypeEditor editor = null;
            // Each built-in branch covers both T and Nullable<T> with one editor. Type equality is
            // exact, so a derived or merely similar type does not match here and falls through to
            // the later tests.
            if ((propertyType == typeof(Nullable<bool>) || propertyType == typeof(bool)))
                editor = new CheckBoxEditor(); 
            else if (propertyType == typeof(string))
                editor = new TextBoxEditor();
            else if ((propertyType == typeof(char) || propertyType == typeof(Nullable<char>)))
                editor = new MaskedTextBoxEditor() {ValueDataType = propertyType, Mask = "&"};
            else if ((propertyType == typeof(Decimal) || propertyType == typeof(Nullable<Decimal>)))
                editor = new DecimalUpDownEditor();
            else if ((propertyType == typeof(Double) || propertyType == typeof(Nullable<Double>)))
                editor = new DoubleUpDownEditor();
            else if ((propertyType == typeof(Single) || propertyType == typeof(Nullable<Single>)))
                editor = new SingleUpDownEditor();
            else if ((propertyType == typeof(Byte) || propertyType == typeof(Nullable<Byte>)))
                editor = new ByteUpDownEditor();
            else if ((propertyType == typeof(Int16) || propertyType == typeof(Nullable<Int16>)))
                editor = new ShortUpDownEditor();
            else if ((propertyType == typeof(Int32) || propertyType == typeof(Nullable<Int32>)))
                editor = new IntegerUpDownEditor();
            else if ((propertyType == typeof(Int64) || propertyType == typeof(Nullable<Int64>)))
                editor = new LongUpDownEditor();
            else if ((propertyType == typeof(SByte) || propertyType == typeof(Nullable<SByte>)))
                editor = new SignedByteEditor();
            else if ((propertyType == typeof(UInt16) || propertyType == typeof(Nullable<UInt16>)))
                editor = new UnsignedShortEditor();
            else if ((propertyType == typeof(UInt32) || propertyType == typeof(Nullable<UInt32>)))
                editor = new UnsignedIntegerEditor();
            else if ((propertyType == typeof(UInt64) || propertyType == typeof(Nullable<UInt64>)))
                editor = new UnsignedLongEditor();
            else if ((propertyType == typeof(DateTime) || propertyType == typeof(Nullable<DateTime>)))
                editor = new DateTimeUpDownEditor();
            else if ((propertyType == typeof(TimeSpan) || propertyType == typeof(Nullable<TimeSpan>)))
                editor = new TimeSpanUpDownEditor();
            else if (propertyType == typeof(Guid) || propertyType == typeof(Nullable<Guid>))
            {
                // The mask has 32 positions grouped 8-4-4-4-12 with literal hyphens, which is the
                // hyphenated text form of a Guid. ValueDataType keeps the Guid or Guid? type so
                // the masked text can be converted back.
                editor = new MaskedTextBoxEditor()
                {
                    ValueDataType = propertyType,
                    Mask = "AAAAAAAA-AAAA-AAAA-AAAA-AAAAAAAAAAAA"
                };
            }
            else if (propertyType.Name == "GPropCache")
                editor = new CacheEditor();
            else if ((propertyType == typeof(Color)))
                editor = new ColorEditor();
            else if ((propertyType == typeof(Font)))
                editor = new FontComboBoxEditor();
            else if (propertyType.Name == "GSize")
                editor = new SizeEditor();
            else if (propertyType.Name == "GAlarmPropertiesConfiguration")
                editor = new AlarmConfigurationEditor();
            else if (propertyType == typeof(RENRIVANObservableCollectionWpf<SmartItem>))
                editor = new SmartRecipeEditor();
            else if (propertyType.Name == "GLocation")
                editor = new LocationEditor();
            else if (propertyType.Name == "GLinePosition")
                editor = new LinePositionEditor();
            else if (propertyType.Name == "GSizeLegend")
                editor = new GSizeLegendEditor();
            else if (propertyType.Name == "GAngle")
                editor = new AngleEditor();
            else if (propertyType.Name == "GButtonContentStyle")
                editor = new ButtonStyleEditor();
            else if (propertyType.Name == "GButtonMomentaryButton")
                editor = new ButtonMomentaryButtonEditor();
            else if (propertyType.Name == "GButtonToggleButton")
                editor = new ButtonToggleButtonEditor();
            else if (propertyType == typeof(TPropertyWatchdog))
                editor = new TPropertyWatchDogAlarmEditor();
            else if (propertyType == typeof(TPropertyDeviationAlarm))
                editor = new TPropertyDeviationAlarmEditor();
            else if (propertyType == typeof(TPropertyFreezeAlarm))
                editor = new TPropertyFreezeAlarmEditor();
            else if (propertyType == typeof(TPropertyLimitAlarm))
                editor = new TPropertyLimitAlarmEditor();
            else if (propertyType == typeof(TPropertyBooleanAlarm))
                editor = new TPropertyBooleanAlarmEditor();
            else if (propertyType.IsEnum)
                editor = new EnumComboBoxEditor();
            else if (propertyType.Name == "GSelectedMember")
                editor = new SelectedMemberEditor();
            else
            {
                // Reached only when no earlier test matched. Tests on Name compare only the simple
                // type name, so a type with that name in any namespace also matches. An enum whose
                // name equals one of those names gets the named editor, not EnumComboBoxEditor.
                Type elementType = TypeInspector.GetListItemType(propertyType);
                // A non-null element type means the property is treated as a list. Otherwise it is
                // handled as a single value.
                if (elementType != (Type)null)
                {
                    // String is tested separately because it is not a primitive type. Lists of
                    // strings, primitives or enums share the simple collection editor, and any
                    // other element type, such as a class, gets CollectionEditor.
                    if (elementType.Equals(typeof(string)))
                        editor = new PrimitiveTypeCollectionEditor();
                    else if (elementType.IsPrimitive)
                        editor = new PrimitiveTypeCollectionEditor();
                    else if (elementType.IsEnum)
                        editor = new PrimitiveTypeCollectionEditor();
                    else
                        editor = new CollectionEditor();
                }
                else
                {
                    // Example: a type whose converter can convert from String gets an editable
                    // TextBoxEditor. A type with no converter, or one that cannot parse strings,
                    // is shown read-only in a TextBlockEditor.
                    if (typeConverter != null && ((TypeConverter)typeConverter).CanConvertFrom(typeof(String)))
                        editor = new TextBoxEditor();
                    else
                        editor = new TextBlockEditor();
                }
            }
            // Every branch assigns an editor, so the result is never null.
            return (ITypeEditor)editor;
        }
    }
}
