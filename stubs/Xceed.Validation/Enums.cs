// Stand-in (stubs/): the validation library is not in the repository; only the members the callers use, written from them.
namespace Xceed.Validation
{
  /// <summary>
  /// When a validation expression is checked: only when a Validate method of the provider is
  /// called (Manual), or also when the user leaves the control or cell it is set on (OnLeave).
  /// </summary>
  public enum ValidationLevel
  {
    Manual,
    OnLeave
  }

  /// <summary>
  /// How a comparison criterion compares the validated value (left) with its reference (right).
  /// </summary>
  public enum CompareValueOperator
  {
    GreaterThanOrEqual,
    LessThanOrEqual
  }
}
