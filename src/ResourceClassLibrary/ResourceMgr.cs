using System.Resources;

namespace ResourceClassLibrary
{
    /// <summary>
    /// The program's strings, from the embedded Strings.resx
    /// </summary>
    public static class ResourceMgr
    {
        private static ResourceManager resourceManager = new ResourceManager("ResourceClassLibrary.Strings", typeof(ResourceMgr).Assembly);

        /// <summary>
        /// The string of that name
        /// </summary>
        public static string GetString(string sName)
        {
            return resourceManager.GetString(sName);
        }
    }
}
