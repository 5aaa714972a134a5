/*
 * Scene names for the application's loading scene and its main scene.
 */
namespace GuitarApplication
{
    public class ApplicationConstant
    {
        public static readonly string ApplicationLoadingSceneName = "ApplicationLoadingScene";
        public static readonly string MainSceneName = "MainScene";
    }
}
