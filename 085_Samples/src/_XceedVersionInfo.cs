/// <summary>
/// Version information of the components in use.
/// </summary>
internal class _XceedVersionInfo {

   /// <summary>
   /// These are constants, so their values are compiled into the code that uses them.
   /// </summary>
   public const string BaseVersion = "3.8";
   public const string Version = "3.8.8516.10220";

   public _XceedVersionInfo() {
   }
}
