// Stand-in for Unity's UnityEngine.SceneManagement: the game only imports the namespace.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
