namespace IDComponent.Utility
{
    /// <summary>What a host program tells the screens it shows about itself.</summary>
    public class AppDetails
    {
        /// <summary>The product's local data folder, ending in a path separator (IBCOMMON lies below it).</summary>
        public string AppDataPath { get; set; }
    }
}
