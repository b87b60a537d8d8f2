namespace TalmeLin.Models
{
    /// <summary>One version of a backed-up file, as listed by the version history.</summary>
    public class VersionClass
    {
        public int Version { get; set; }
        public string Size { get; set; }
        public string dttime { get; set; }
    }
}
