using Newtonsoft.Json;

public static class ObjectClone
{
    /// <summary>
    /// The copy holds only what Json.NET serializes; skipped members come back with their
    /// constructor values.
    /// </summary>
    public static T CloneJson<T>(this T source)
    {
        // A null source returns default(T) without serializing.
        if (ReferenceEquals(source, null))
        {
            return default(T);
        }
    
        // initialize inner objects individually
        // for example in default constructor some list property initialized with some values,
        // but in 'source' these items are cleaned -
        // without ObjectCreationHandling.Replace default constructor values will be added to result
        var deserializeSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
    
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source), deserializeSettings);
    }
}
