namespace AutoWriteTechnic.Model
{
    //已选的技术要求
    public class SelDetailModel : PTecDetailModel
    {
    }
}
