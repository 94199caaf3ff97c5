/*
 * Mirrors two application settings, AllowFolderSync and EnableImportThisFolder, into the shell
 * extension's database each time the cached setting factory reports updated objects. Other
 * settings in the same update are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Ignores;
using BelnoZo.Business;
using Utilities;

namespace Shell.ContextMenu
{
    internal class ContextMenuEventListener
    {
        private readonly DBWriter ShellExtensionDBWriter;
        public ContextMenuEventListener(DBWriter pDBWriter)
        {
            this.ShellExtensionDBWriter = pDBWriter;
            ((ICachedFactory<Setting>)SettingFactory.getInstance()).ObjectsUpdated += new Utilities.CachedFactory<Setting>.ObjectsUpdatedEventHandler((List<Setting> arrObjects) => {
                // Each matching setting is written, and all AllowFolderSync entries go before any
                // EnableImportThisFolder entries. An update with neither name writes nothing.
                foreach (var setting in
                    from s in arrObjects
                    where s.Name == "AllowFolderSync"
                    select s)
                {
                    this.ShellExtensionDBWriter.UpdateSetting(setting);
                }
                foreach (var setting in
                    from s in arrObjects
                    where s.Name == "EnableImportThisFolder"
                    select s)
                {
                    this.ShellExtensionDBWriter.UpdateSetting(setting);
                }
            });
        }
    }
}
