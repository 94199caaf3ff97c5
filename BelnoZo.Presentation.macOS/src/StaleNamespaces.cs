// Added: namespaces that files of this assembly import but no file declares (dropped or renamed in other
// generations of the code); declared empty here so those usings resolve. None is used as a qualifier here.
// (BelnoZo.ErrorHandling and BelnoZo.Presentation.Branding would capture the names ErrorHandling and Branding
// inside namespace BelnoZo, so those two dead usings were taken out of their files instead.)
namespace BelnoZo.Presentation.macOS.UIAdditions { }
namespace DorneVioEasySoftware.Mac.UIAdditions { }
namespace ErrorHandling.Interface { }
namespace ErrorHandling.CommonExceptions { }
namespace Presentation.Extensions.MonoMac { }
namespace Utilities.Date { }
namespace Utilities.Environment { }
namespace Utils.Misc { }
