/*
 * Carries an optional deadline together with the force version and the available version for the
 * update-available form.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class UpdateAvailableFormInfo : FormInfo
    {
        private int? _intDeadLine;

        private Version _vrsAvailableVersion;

        private Version _vrsForceVersion;

        public UpdateAvailableFormInfo(int? pDeadLine, Version pForceVersion, Version pAvailableVersion) : base(DorneVioForm.UpdateAvailable)
        {
            _intDeadLine = pDeadLine;
            _vrsAvailableVersion = pAvailableVersion;
            _vrsForceVersion = pForceVersion;
        }

        public int? DeadLine
        {
            get { return _intDeadLine; }
        }

        public Version AvailableVersion
        {
            get { return _vrsAvailableVersion; }
        }

        public Version ForceVersion
        {
            get { return _vrsForceVersion; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            UpdateAvailableFormInfo info = pInfo as UpdateAvailableFormInfo;

            if (info == null)
            {
                return false;
            }

            // All three values must match. Nullable ints are equal when both are null, and
            // System.Version's == compares components. So Version(1,2) and Version(1,2,0) differ,
            // because the first has no build number, and a deadline of 5 against null also
            // differs.
            return _intDeadLine == info._intDeadLine && _vrsAvailableVersion == info._vrsAvailableVersion && _vrsForceVersion == info._vrsForceVersion;
        }
    }
}
