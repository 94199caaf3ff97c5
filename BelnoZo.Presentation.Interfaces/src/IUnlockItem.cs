/*
 * Contract for a form that shows a locked item's name, path, owner, location and expiry date. It
 * raises events for unlocking, cancelling or asking what is locking it.
 */
using System;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IUnlockItem : IForm
    {
        event ClickEventHandler UnlockClicked;
        event ClickEventHandler CancelClicked;
        event ClickEventHandler WhatIsLockingInfoClicked;

        void SetAutoUnlock(bool unlock);
        void SetHeaderName(string headerPath);
        void SetHeaderPath(string headerPath);
        void SetLockOwner(string ownner);
        void SetLockLocation(string location);
        void SetExpirationDate(string date);
        void SetIsFile(Boolean value);
    }
}
