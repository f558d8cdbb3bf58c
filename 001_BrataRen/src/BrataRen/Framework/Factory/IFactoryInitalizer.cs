/*
 * Declares a contract that initializes, then returns all its items of type V.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Factory {
   public interface IFactoryInitalizer<V>
   {
      void Init();

		List<V> GetAllData();
   }
}
