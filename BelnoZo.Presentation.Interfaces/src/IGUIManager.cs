/*
 * GUI manager contract: bootstrap, run and exit the interface, create views by name as plain
 * objects and show them, deliver notifications, set the culture, and hand out a ThreadSwitcher.
 */
using System;
using Threading;
using BelnoZo.Presentation;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IGUIManager
    {
        void bootstrap();
        void run();
        void exit(bool pShowWarning);
        Object createGui(string pName);
        void show(Object pGui);
        void notify(INotification pNotification);
        void notify(ISpecificNotification pNotification);
        void RunInstaller();
        ThreadSwitcher getGuiSynchronizer();
        void showDialog(object objGui);
        void setCulture(string pCulture);
    }
}
