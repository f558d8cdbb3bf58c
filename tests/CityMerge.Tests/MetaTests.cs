// Meta progression played through the program: achievements, prestige, winter chests, the
// starter-pack cycle, the party and frozen houses, land unlock, tutorial, diamonds, debug options.
using Xunit;

namespace CityMerge.Tests
{
    public class MetaTests
    {
        [Fact]
        public void DebugOptionsRunMethodsAndToggleBoolProperties()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "option Add1000SoftCurrency", "option ToggleSpecialBuildings",
                "option ToggleSpecialBuildings true", "option Nothing", "show");
            Assert.Contains("First: level 1, coins 1000", output);
            Assert.Contains("option ToggleSpecialBuildings = False", output);
            Assert.Contains("option ToggleSpecialBuildings = True", output);
            Assert.Contains("? option Nothing", output);
        }

        [Fact]
        public void ExperienceFillsItsAchievementAndOpensSunsetland()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "show", "option Add_100_Exprience", "show");
            int after = output.LastIndexOf("scene 1");
            Assert.Contains("gamedata ui.button.world.change.sunsetland", output.Substring(after));
            Assert.DoesNotContain("gamedata ui.button.world.change.sunsetland", output.Substring(0, after));
            Assert.Contains("gamedata achievements_item.3.progress = 100/100", output);
            Assert.Contains("gamedata achievements_item.3.buttonState = Claim", output);
            Assert.Contains("gamedata ui.ingame.notification.achievement.new = True", output);
        }

        [Fact]
        public void NewSaveStartsTheCrateTutorialAndATapEndsItsWelcome()
        {
            string output = Game.Play(Game.NewDataPath(), "wait 2", "show", "tap 9.5 0", "show");
            Assert.Contains("TutorialPanel(Clone)", output);
            Assert.Contains("event eventName {\"type\":\"Welcome\",\"step\":\"1\"}", output);
        }
    }
}
