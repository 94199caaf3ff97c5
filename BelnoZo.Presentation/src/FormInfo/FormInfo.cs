/*
 * Base for form descriptors: each records which DorneVioForm it targets, and subclasses define
 * ContentEquals to compare their own data.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public abstract class FormInfo
    {
        private DorneVioForm m_eFormType;

        public abstract bool ContentEquals(FormInfo pInfo);

        public DorneVioForm FormType
        {
            get { return m_eFormType; }
        }

        protected FormInfo(DorneVioForm eFormType)
        {
            m_eFormType = eFormType;
        }
    }


}
