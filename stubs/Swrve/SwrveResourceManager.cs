// Stand-in for the Swrve SDK's resource manager, SwrveUnity.ResourceManager (Swrve is a package not part of this
// project): the user's remote resources by id, each a set of named attributes. Only an initialised SDK has one.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SwrveUnity.ResourceManager
{
    public class SwrveResourceManager
    {
        public Dictionary<string, SwrveResource> UserResources { get; private set; }

        public SwrveResource GetResource(string resourceId)
        {
            SwrveResource resource;
            return UserResources != null && UserResources.TryGetValue(resourceId, out resource) ? resource : null;
        }
    }

    public class SwrveResource
    {
        public Dictionary<string, string> Attributes { get; private set; }

        public T GetAttribute<T>(string attributeName, T defaultValue)
        {
            string value;
            if (Attributes == null || !Attributes.TryGetValue(attributeName, out value))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
