namespace ShellExtension.Data
{
    /// <summary>
    /// A row of the ShellSetting table (key Name), e.g. Name "AllowFolderSync", Value "True".
    /// </summary>
    public class ShellSetting
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
