/*
 * Declares a contract for objects that report a string singleton key.
 */
namespace BrataRen.Framework.Factory {
   public interface ISingletonInstance
   {
      string GetSingletonKey();
   }
}
