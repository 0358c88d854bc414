namespace Xceed.Silverlight.Compatibility
{
  /// <summary>
  /// Gender of a generated person (Contact, Employee, Customer).
  /// </summary>
  public enum Genders
  {
    Female,
    Male
  }
}
