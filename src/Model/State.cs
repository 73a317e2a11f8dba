/*
 * Change markers a subject carries in StateValue; Init is the default value.
 */
namespace AutoWriteTechnic.Model
{
    public enum State
    {
        Init,
        ADD,
        Edit,
        Delete,
        PickADD
    }
}
