/*
 * A name and value pair, fixed at construction, that ApplyClientSettings consumes in batches.
 */
namespace Client.Settings
{
    public class Setting
    {
        public string Key { get; private set; }
        public object Value { get; private set; }

        public Setting(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
