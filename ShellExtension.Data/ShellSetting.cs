namespace ShellExtension.Data
{
    /// <summary>
    /// A row of the ShellSetting table (key Name), e.g. Name "AllowFolderSync", Value "True".
    /// </summary>
    public class ShellSetting : ShellRow
    {
        private string _name, _value;

        public string Name { get => _name; set => Set(ref _name, value); }
        public string Value { get => _value; set => Set(ref _value, value); }
    }
}
