using BrataRen.CityMerge;
using Entitas;
using Xunit;

namespace CityMerge.Tests
{
    public class EntitasTests
    {
        [Fact]
        public void AComponentIsAddedOnceRemovedOnceAndGoesWithItsDestroyedEntity()
        {
            Pools.sharedInstance.SetAllPools();
            Pool pool = Pools.sharedInstance.game;
            Entity building = pool.CreateEntity().AddGrid(new CityIntVector2(1, 1), new CityIntVector2(2, 3)).AddExperience(5);
            Entity crate = pool.CreateEntity().AddShake(1f, 2f);

            Assert.Throws<EntitasException>(() => building.AddExperience(6));
            Assert.Equal(5, ((BrataRen.CityMerge.Components.ExperienceComponent)building.GetComponent(GameComponentIds.Experience)).expGain);
            Assert.Throws<EntitasException>(() => crate.RemoveExperience());
            Assert.Equal(new[] { building }, pool.GetGroup(GameMatcher.Grid).GetEntities());

            pool.DestroyEntity(building);
            Assert.False(pool.HasEntity(building));
            Assert.False(building.hasGrid || building.hasExperience);
            Assert.Empty(pool.GetGroup(GameMatcher.Grid).GetEntities());
            Assert.True(pool.HasEntity(crate) && crate.hasShake);
        }
    }
}
