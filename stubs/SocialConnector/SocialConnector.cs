// Stand-in for SocialConnector, the OS share sheet: a device service that is not rebuilt. It prints
// what would be shared.
using UnityEngine;

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, byte[] textureData, int length) =>
            Debug.Log("[Share] " + text + " " + url + " (image " + length + " bytes)");
    }
}
