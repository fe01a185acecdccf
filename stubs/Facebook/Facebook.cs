// Stand-in for the Facebook SDK, a sign-in service that is not rebuilt: initialising completes at once,
// and no user can sign in (a login ends as cancelled).
namespace Facebook {
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isGameShown);
}

public delegate void FacebookDelegate(FBResult result);

public class FBResult {
    public string Text = "";
    public string Error = "";
}

public static class FB {
    public static bool IsLoggedIn { get { return false; } }
    public static string UserId { get { return ""; } }

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity) {
        onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback) {
        callback(new FBResult { Error = "Sign-in is not available" });
    }
}
