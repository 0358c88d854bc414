/*
 * Carries six delegates that return, for an item, a display name, a value, an order, a category, a
 * visibility flag and a description. The parameterless constructor installs pass-through defaults.
 * The Type constructor creates one instance of an IAdjustPropertyGridDisplay implementation and
 * binds the delegates to that instance's methods. IAdjustPropertyGridDisplay declares the six
 * callbacks such a type must supply.
 */
using System;
using System.Reflection;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
  /// <summary>
  ///  This attribute is use to show an item to it SelectorType is used to told which of the properties to lift
  ///  as properties of the underlying object.
  /// </summary>
  [AttributeUsage(System.AttributeTargets.Property)]
  public class ShowItemsDirectlyAttribute : Attribute
  {
    private Func<object, int, string> _displayNameSelector;
    private Func<object, object> _valueSelector;
    private Func<object, int, int> _displayOrderSelector;
    private Func<object, string, string> _categorySelector;
    private Func<object, bool> _visibilitySelector;
    private Func<object, string> _descriptionSelector;
    public Func<object, int, string> DisplayNameSelector { get { return _displayNameSelector; } }
    public Func<object, object> ValueSelector { get { return _valueSelector; } }
    public Func<object, int, int> DisplayOrderSelector { get { return _displayOrderSelector; } }
    public Func<object, string, string> CategorySelector { get { return _categorySelector; } }
    public Func<object, bool> VisibilitySelector { get { return _visibilitySelector; } }
    public Func<object, string> DescriptionSelector { get { return _descriptionSelector; } }
    public string SelectorType { get; private set; }

    public ShowItemsDirectlyAttribute()
    {
      // The defaults work as follows: the name is the item's ToString and ignores the index, and
      // the value is the item itself. Order and category return the caller's default unchanged, so
      // the order selector given (item, 5) returns 5. Every item is visible.
      this._displayNameSelector = (x, index) => x.ToString();
      this._valueSelector = x => x;
      this._displayOrderSelector = (obj, defaultValue) => defaultValue;
      this._categorySelector = (obj, defaultValue) => defaultValue;
      this._visibilitySelector = x => true;
      this.SelectorType = null;
    }
    public ShowItemsDirectlyAttribute(Type type)
    {
      // A null type also fails this check, because IsAssignableFrom returns false for null, so it
      // ends in the ArgumentException below.
      if (typeof(IAdjustPropertyGridDisplay).IsAssignableFrom(type))
      {
        // The type needs a public parameterless constructor, or Activator.CreateInstance throws.
        // The one instance serves all six delegates, so any state it keeps is shared by every
        // callback.
        var selector = (IAdjustPropertyGridDisplay)Activator.CreateInstance(type);
        _displayNameSelector = selector.GetDisplayName;
        _valueSelector = selector.GetValue;
        _displayOrderSelector = selector.GetPropertyOrder;
        _categorySelector = selector.GetCategory;
        _visibilitySelector = selector.ShowItem;
        _descriptionSelector = selector.GetDescription;
        // Records the implementation's assembly-qualified name; it stays null when the
        // parameterless constructor is used.
        SelectorType = type.AssemblyQualifiedName;
      }
      else
        throw new ArgumentException("Parameter 'type' must implement the IAdjustPropertyGridDisplay interface");
    }
  }

  /// <summary>
  /// Interface used to provide direction for extending PropertyGrid display
  /// </summary>
  public interface IAdjustPropertyGridDisplay
  {
    string GetDisplayName(object obj, int index);
    object GetValue(object obj);
    int GetPropertyOrder(object obj, int defaultValue);
    string GetCategory(object obj, string defaultValue);
    bool ShowItem(object obj);
    string GetDescription(object obj);
  }
}
