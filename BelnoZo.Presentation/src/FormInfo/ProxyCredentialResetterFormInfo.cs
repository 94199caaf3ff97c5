/*
 * Identifies the ProxyCredentialResetter form; it holds no data, so ContentEquals is true for
 * every instance of this type and false for anything else.
 */
namespace BelnoZo.Presentation.FormInfo {
	public class ProxyCredentialResetterFormInfo : FormInfo {

		public ProxyCredentialResetterFormInfo() : base(DorneVioForm.ProxyCredentialResetter) {}

		public override bool ContentEquals(FormInfo pInfo) {
			ProxyCredentialResetterFormInfo lInfo = pInfo as ProxyCredentialResetterFormInfo;
			if (lInfo == null) {
				return false;
			}
			return true;
		}

	}

}
