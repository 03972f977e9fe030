/*
 * A plain id and title pair, used as one option entry for a picker.
 */
namespace SelroTia.Models
{
    public class PickerModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
