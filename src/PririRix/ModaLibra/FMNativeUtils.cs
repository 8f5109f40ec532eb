// Stand-in for the native share plug-in: the share dialog is not opened, the shared text is printed to Engine.Out.
using UnityEngine;

namespace PririRix.ModaLibra
{
    public class FMNativeUtils : Singleton<FMNativeUtils>
    {
        public void OpenShareDialog(string text, string subject, Texture2D image)
        {
            Engine.Out.WriteLine("share " + text);
        }
    }
}
