/*
 * Lists the physical addresses of Ethernet-type network interfaces as uppercase two-digit hex
 * bytes joined by colons.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;

public class NetUtil {

    /// <summary>
    /// MACアドレスリスト取得
    /// </summary>
    public static string[] ShowNetworkInterfaces()
    {
        NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();

        int ct = 0;
        // Sized for every interface, then trimmed by Array.Resize to the entries actually filled.
        string[] macAddressList = new string[nis.Length];
        
        foreach (var ni in nis)
        {
            var adr = ni.GetPhysicalAddress();
            var bytes = adr.GetAddressBytes();
            string tempAddress = null;
            
            // Interfaces of any other type, such as wireless or loopback, are skipped.
            if (ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
            {
                continue;
            }
            
            for (int i = 0; i < bytes.Length; i++)
            {
                // E.g. bytes 0x0A and 0x1B become "0A:1B"; an empty byte array leaves the entry
                // null.
                tempAddress += string.Format("{0}", bytes[i].ToString("X2"));
                if (i != bytes.Length - 1)
                {
                    tempAddress += ":";
                }
            }
            
            macAddressList[ct++] = tempAddress;
        }

        Array.Resize(ref macAddressList, ct);
        
        return macAddressList;
    }
}
