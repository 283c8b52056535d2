// Stand-in for MassLynx's security library (MassLynxSecurity.dll), the host's sign-in and audit service, which is
// not rebuilt here. It acts as MassLynx security does in its non-secure mode: every save request is granted and the
// caller's save callback is called with the full path it was handed. On Windows the real MassLynxSecurity.dll takes
// its place.
using System;

namespace MassLynxSecurity
{
    public class SecureApp
    {
        /// <summary>
        /// Called to do the save once it is granted; answers whether the save succeeded.
        /// </summary>
        public delegate bool SecuritySaveCallback(string strFile, IntPtr ptr, IntPtr sigStruct);

        /// <summary>
        /// Requests the right to save strPath; granted, so the callback saves it and its answer is returned.
        /// </summary>
        public static bool RequestSave(int nAppID, int nSaveRight, int nSaveAsRight, string strPath, string strFileName, SecuritySaveCallback callback, IntPtr ptr, IntPtr sigStruct)
        {
            return callback(strPath, ptr, sigStruct);
        }
    }
}
