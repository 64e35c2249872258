/*
 * Returns a WWW response body when its headers mark it as gzip and its first two bytes are the
 * gzip magic number; otherwise it returns null, and an exec bundle goes through
 * NativePlugin.breakData first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// GZip
public class GZip
{
    private struct BreakParam
    {
        public int idx;
        public byte val;

        public BreakParam(int idx, byte val)
        {
            this.idx = idx;
            this.val = val;
        }
    }

    public static byte[] check(WWW www)
    {
        byte[] uncompressed = null;
        // gzip
        bool is_gzip = false;
        string enc = string.Empty;
        Dictionary<string, string> headers = www.responseHeaders;
        if (headers.TryGetValue("CONTENT-ENCODING", out enc))
        {
            // Exact, case-sensitive match, so "GZIP" does not count.
            is_gzip = enc.Equals("gzip");
        }

        bool is_exec = false;
        string bundle = string.Empty;
        // Content-Bundle is read only when Content-Encoding did not match.
        if (!is_gzip && headers.TryGetValue("CONTENT-BUNDLE", out bundle))
        {
            is_exec = bundle.Equals("exec");
            is_gzip = is_exec;
        }

        if (is_gzip)
        {
            byte[] bytes = www.bytes;
            if (is_exec)
            {
                // Runs before the magic check, so that check sees the bytes as breakData leaves
                // them.
                NativePlugin.breakData(bytes, www.url.Contains("/data/"));
            }
            // 31 and 139 are the gzip header bytes 0x1f 0x8b.
            if (bytes != null && bytes.Length >= 2 && bytes[0] == 31 && bytes[1] == 139)
            {
                //gzip圧縮されている場合
                uncompressed = bytes;
            }
        }

        // The bytes returned are still compressed.
        return uncompressed;
    }
}
