/*
 * Byte-backed list of industry choices for selection in the GUI.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public enum GUIIndustry : byte
    {
        /// <summary>
        /// None has value zero, so default(GUIIndustry) is None.
        /// </summary>
        None,
        /// <summary>
        /// The members from here to the end take values 1 to 21 in declaration order, so inserting
        /// or reordering members changes the numbers they cast to or are stored as.
        /// </summary>
        Industry_Accounting,
        Industry_Construction,
        Industry_Education,
        Industry_Energy,
        Industry_Engineering,
        Industry_Entertainment,
        Industry_FinalcialServices,
        Industry_GraphicDesign,
        Industry_HealthCare,
        Industry_HR,
        Industry_Insurance,
        Industry_ITConsulting,
        Industry_Law,
        Industry_ManagementConsulting,
        Industry_MarketingPR,
        Industry_NonProfit,
        Industry_Publishing,
        Industry_RealEstate,
        Industry_Telecom,
        Industry_Transcription,
        Industry_Translation,
    }
}
