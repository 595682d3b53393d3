// Stand-in for the language model of the maker's own tenant-core package, which is not served
// here: only the member this library calls.
namespace Synemex.Tenant.Core.Models
{
    public class LocalizationModel
    {
        /// <summary>A language name such as "en".</summary>
        public string Name { get; set; }
    }
}
