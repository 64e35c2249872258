/// <summary>
/// Public static methods forward to private helpers, each calling one static method on an Android
/// Java bridge class through Unity's AndroidJavaClass.
/// </summary>
public static class NakamapPlugin {
    public static void SetNakamapAccountName(string name) {
        SetNakamapAccountName_(name);
    }

    public static void OpenNakamapView() {
        OpenNakamapView_();
    }


    private static void SetNakamapAccountName_(string name) {
        var c = new UnityEngine.AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        // The name string is passed as the Java method's only argument.
        c.CallStatic("NakamapSetAccountBaseName", name);
    }

    private static void OpenNakamapView_() {
        var c = new UnityEngine.AndroidJavaClass("com.kayac.nakamap.sdk.unity.NakamapBridge");
        c.CallStatic("NakamapChatView");
    }
}
