using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Xcheng.Printerservice
{
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.xcheng.printerservice']/interface[@name='IPrinterCallback']"
    [Register("com/xcheng/printerservice/IPrinterCallback", "", "Com.Xcheng.Printerservice.IPrinterCallbackInvoker")]
    public partial interface IPrinterCallback : global::Android.OS.IInterface
    {

        // Metadata.xml XPath method reference: path="/api/package[@name='com.xcheng.printerservice']/interface[@name='IPrinterCallback']/method[@name='onException' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
        [Register("onException", "(ILjava/lang/String;)V", "GetOnException_ILjava_lang_String_Handler:Com.Xcheng.Printerservice.IPrinterCallbackInvoker, MelsaBex.360N.Android")]
        void OnException(int code, string? msg);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.xcheng.printerservice']/interface[@name='IPrinterCallback']/method[@name='onLength' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='long']]"
        [Register("onLength", "(JJ)V", "GetOnLength_JJHandler:Com.Xcheng.Printerservice.IPrinterCallbackInvoker, MelsaBex.360N.Android")]
        void OnLength(long current, long total);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.xcheng.printerservice']/interface[@name='IPrinterCallback']/method[@name='onRealLength' and count(parameter)=2 and parameter[1][@type='double'] and parameter[2][@type='double']]"
        [Register("onRealLength", "(DD)V", "GetOnRealLength_DDHandler:Com.Xcheng.Printerservice.IPrinterCallbackInvoker, MelsaBex.360N.Android")]
        void OnRealLength(double realCurrent, double realTotal);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.xcheng.printerservice']/interface[@name='IPrinterCallback']/method[@name='onComplete' and count(parameter)=0]"
        [Register("onComplete", "()V", "GetOnCompleteHandler:Com.Xcheng.Printerservice.IPrinterCallbackInvoker, MelsaBex.360N.Android")]
        void OnComplete();

    }
}
