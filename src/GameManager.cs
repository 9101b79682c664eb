namespace MiningGame
{
    /// <summary>
    /// Hands the scene's camera and map on to the entities.
    /// </summary>
    public class GameManager
    {
        private Scene m_Scene;

        public GameManager(Scene scene)
        {
            m_Scene = scene;
        }

        public Camera GetCamera()
        {
            return m_Scene.GetCamera();
        }

        public Map GetMap()
        {
            return m_Scene.GetMap();
        }
    }
}
