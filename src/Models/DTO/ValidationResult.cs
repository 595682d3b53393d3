/*
 * A parsed record with its errors; valid exactly when the error list is empty.
 */
using System.Collections.Generic;

namespace Administration.Data.Models.DTO
{
    public class ValidationResult<T>
    {
        public T ImportObject { get; set; }
        public List<string> ValidationErrors { get; set; }
        public bool IsValid => ValidationErrors.Count == 0;
    }
}
