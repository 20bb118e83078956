using QuareFen.Logging;
using System.Windows.Interop;
using System.Windows.Media;

namespace MiraLor.Utils
{
    public static class HWAccelerationUtils
    {
        private const string TAG = nameof(HWAccelerationUtils);

        /// <summary>
        /// Render tier 0 means no graphics hardware acceleration; WPF then renders in software for
        /// the whole process.
        /// </summary>
        public static void DetectAutoDisableAcceleration()
        {
            int renderingTier = RenderCapability.Tier >> 16;
            if (renderingTier == 0)
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                Log.WriteRelease(TAG, "Rendering tier 0: hardware acceleration disabled.");
            }
            else
            {
                Log.WriteRelease(TAG, "Rendering tier {0}: hardware acceleration kept.", renderingTier);
            }
        }
    }
}
