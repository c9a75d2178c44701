/*
 * Gives typed access to the images embedded as InstantPlayer.Properties.Resources. A single
 * ResourceManager is created on first use and shared by every property.
 */
namespace InstantPlayer.Properties
{
    /// <summary>
    /// The images of Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is created lazily, on the first access of any property.
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("InstantPlayer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap DeleteHS
        {
            get
            {
                // A name absent from the resources gives null, and the cast then yields a null
                // Bitmap.
                return (global::System.Drawing.Bitmap)ResourceManager.GetObject("DeleteHS");
            }
        }
    }
}
