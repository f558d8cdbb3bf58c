// The game's pool on Entitas' Pools (Pools.game and its set-up), written by hand in the form that Entitas' code generator gives it.
namespace Entitas {

    public partial class Pools {

        public Pool game;

        /// <summary>Makes a fresh, empty game pool; called once at start, before the first entity.</summary>
        public void SetAllPools() {
            game = new Pool(GameComponentIds.TotalComponents, GameComponentIds.componentNames);
        }
    }
}
