using System.Collections.Generic;
using System.Text.Json;

namespace Administration.Data.Models.Structure
{
    /// <summary>
    /// Language name to text.
    /// </summary>
    public class TranslatedProperty : Dictionary<string, string>
    {
        /// <summary>The translations as JSON, as exported and as stored.</summary>
        public override string ToString()
        {
            return JsonSerializer.Serialize(this);
        }
    }
}
