/// <summary>
/// Initializes the Facebook SDK when Unity calls this component's Start.
/// </summary>
public class FBInit : UnityEngine.MonoBehaviour {
    void Start() {
        Facebook.Unity.FB.Init();
    }
}
