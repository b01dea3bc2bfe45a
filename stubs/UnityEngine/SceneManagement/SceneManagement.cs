// Stand-in for the engine's UnityEngine.SceneManagement: the program has one scene, the one the
// host builds, so SceneManager answers that scene. Note: no LoadSceneMode is defined here. The
// LoadSceneMode that src/ passes to ScreenManager.PushScreen is the project's own
// UnityEngine.ScreenManagement.LoadSceneMode; one here would hide it in the files that import
// this namespace.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public int buildIndex
        {
            get { return 0; }
        }

        public bool isLoaded
        {
            get { return true; }
        }

        public bool IsValid()
        {
            return name != null;
        }
    }

    public static class SceneManager
    {
        public static int sceneCount
        {
            get { return 1; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Application.productName);
        }
    }
}
