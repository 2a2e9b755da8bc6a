/*
 * Opens the device's mail client through a mailto link. The subject carries the app version,
 * device model and operating system, and the body is a short prefilled note.
 */
using System;
using UnityEngine;

public static class SendEmail
{
    //邮件的发送
    public static void SendEmailToUS()
    {
        string mail = "feedback@support.example";
        string subject = MyEscapeURL("Snake Crash (" + MyPhoneInfo() + ")");
        string body = MyEscapeURL("Please write down your idea \r\n Thanks !");
        Application.OpenURL("mailto:" + mail + "?subject=" + subject + "&body=" + body);
    }

    private static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    //邮件的后台数据记录的功能
    private static string MyPhoneInfo()
    {
        string operatingSystem = SystemInfo.operatingSystem;
        string version = Application.version;
        string deviceModel = SystemInfo.deviceModel;

        return version + " ," + deviceModel + " ," + operatingSystem;
    }
}
