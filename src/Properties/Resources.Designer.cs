namespace HelloTeamcenter.Properties
{
    /// <summary>
    /// Strongly-typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("HelloTeamcenter.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>水印图片</summary>
        internal static global::System.Drawing.Bitmap SY
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("SY"); }
        }
    }
}
