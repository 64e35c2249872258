/// <summary>
/// Turns a string into ASCII bytes and pads it with spaces to a multiple of 16. It then has
/// NativePlugin.scrambleStringFunc fill a larger output buffer from those bytes and returns that
/// buffer as Base64.
/// </summary>
public class CryptUtil
{
    /// <summary>
    /// 文字列スクランブル
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string scrambleString(string text)
    {
        byte[] src = System.Text.Encoding.ASCII.GetBytes(text);
        int srcLen = src.Length;
        //16の倍数になるまでスペースを詰める
        System.Array.Resize(ref src, (src.Length / 16 + 1) * 16);
        for (int i = srcLen; i < src.Length; i++)
        {
            src[i] = (byte)' ';
        }
        byte[] dst = new byte[src.Length + 32]; //expand 32bytes .

        // Pinning stops the garbage collector from moving either array while the native call holds
        // their addresses. Both handles are freed right after the call.
        System.Runtime.InteropServices.GCHandle srcGC = System.Runtime.InteropServices.GCHandle.Alloc(src, System.Runtime.InteropServices.GCHandleType.Pinned);
        System.Runtime.InteropServices.GCHandle dstGC = System.Runtime.InteropServices.GCHandle.Alloc(dst, System.Runtime.InteropServices.GCHandleType.Pinned);

        System.IntPtr srcp = srcGC.AddrOfPinnedObject();
        System.IntPtr dstp = dstGC.AddrOfPinnedObject();

        int len = NativePlugin.scrambleStringFunc(dstp, dst.Length, srcp, src.Length);
        srcGC.Free();
        dstGC.Free();

        // A positive result trims the buffer to the returned length; otherwise the whole buffer is
        // encoded.
        if (len > 0)
        {
            //バッファを調整
            System.Array.Resize(ref dst, len);
        }
        string str = System.Convert.ToBase64String(dst);
        return str;
    }
}
