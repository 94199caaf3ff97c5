/*
 * Contract that maps an item from a master list to a target list and back.
 */
namespace BelnoZo.Presentation.WPF
{
  public interface IListItemConverter
  {
    object Convert(object masterListItem);
    object ConvertBack(object targetListItem);
  }
}
