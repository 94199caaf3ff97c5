/*
 * Identifies the Active Directory address-book form without carrying any data, so content equality
 * depends only on the type.
 */
using BelnoZo.Presentation;

namespace BelnoZo.Presentation.FormInfo
{
    public class ActiveDirectoryAddressBookFormInfo : FormInfo
    {
        public ActiveDirectoryAddressBookFormInfo()
            : base(DorneVioForm.ActiveDirectoryAddressBook)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            ActiveDirectoryAddressBookFormInfo objInfo = pInfo as ActiveDirectoryAddressBookFormInfo;
            // Null, or any other FormInfo type, fails the as-cast and so is unequal.
            if (objInfo == null)
            {
                return false;
            }
            return true;
        }
    }
}
