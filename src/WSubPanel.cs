/// <summary>
/// 子面板接口
/// </summary>
public class WSubPanel : WBasePanel
{

}
