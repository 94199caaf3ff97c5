/*
 * Marks the KerberosLogon form, which carries no data, so any other KerberosLogonFormInfo counts
 * as equal content.
 */
namespace BelnoZo.Presentation.FormInfo {
	public class KerberosLogonFormInfo : FormInfo {

		public KerberosLogonFormInfo() : base(DorneVioForm.KerberosLogon) {}

		public override bool ContentEquals(FormInfo pInfo) {
			KerberosLogonFormInfo lInfo = pInfo as KerberosLogonFormInfo;
			if (lInfo == null) {
				return false;
			}
			return true;
		}

	}
}
