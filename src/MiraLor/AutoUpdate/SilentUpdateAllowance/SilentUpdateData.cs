namespace MiraLor.AutoUpdate.SilentUpdateAllowance
{
    public class SilentUpdateData
    {
        public bool ShouldDisableUpdate { get; set; }

        /// <summary>
        /// Why silent updates were disabled; null when they are not.
        /// </summary>
        public string FallbackReason { get; set; }
    }
}
