// Stand-in for Newtonsoft.Json's internal ValidationUtils (internal in the package, called by BsonObjectId.cs).
using System;

namespace Newtonsoft.Json.Utilities
{
    public static class ValidationUtils
    {
        public static void ArgumentNotNull(object value, string parameterName)
        {
            if (null == value)
                throw new ArgumentNullException(parameterName);
        }
    }
}
