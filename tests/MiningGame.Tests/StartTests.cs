/*
 * Checks the state after the fixture's first frame: the camera still free on the title, a
 * generated map with a bedrock corner and open space on row 240, and every asset and the font
 * loaded.
 */
using System.Linq;
using Xunit;

namespace MiningGame.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private GameFixture m_Fixture;

        public StartTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void FirstFrameShowsTheTitleOverAFilledMap()
        {
            Map map = Scene.GameManager.GetMap();

            Assert.True(m_Fixture.CameraFreeOnStart);
            Assert.Equal((uint)Map.BlockType.Bedrock, map.Get(0, 0));
            Assert.Contains(Enumerable.Range(1, 478), x => map.Get(x, 240) == (uint)Map.BlockType.None);
            Assert.Equal(20, Scene.Assets.Count);
            Assert.NotNull(Scene.Font);
        }
    }
}
