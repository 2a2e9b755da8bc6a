using UnityEngine;
using Protocol;

/// <summary>
/// 消息处理管理
/// </summary>
public class WMsgHandleManager : WLogicManager 
{

}
