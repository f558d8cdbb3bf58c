/*
 * Declares a lifecycle contract: initialize, optionally as singleton, destroy, query state.
 */
namespace BrataRen.Framework.Factory {
   public interface IFactory
   {
      bool Init(bool i_singletonFactory = false);
      bool Destroy();

      bool IsInitialized();
   }
}
