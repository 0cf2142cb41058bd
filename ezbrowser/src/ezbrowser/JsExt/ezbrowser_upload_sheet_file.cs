/*
 * Lets page JavaScript ask a remoting service, built from the first argument, to upload a sheet
 * file described by the second argument. Remoting errors are logged and shown to the user, other
 * exceptions are logged, invalid casts are ignored, and null is returned.
 */
using System;
using System.Windows.Forms;
using Xilium.CefGlue;
using SYNEVAN.FenraDex;
using System.Runtime.Remoting;

namespace ezbrowser.JsExt
{
    public class ezbrowser_upload_sheet_file : BaseCommand
    {
        public override CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            try
            {
                string clientData = arguments[0].GetStringValue();
                string param = arguments[1].GetStringValue();
                // A null service means the upload is skipped without notice.
                CADService svc = CADService.CreateRemotingServie(clientData);
                if (svc != null)
                {
                    svc.UploadSheetFile(param);
                }
            }
            catch (InvalidCastException)
            {
            }
            catch (RemotingException ex)
            {
                Log.Write(ex);
                MessageBox.Show("已经成功连接AutoCAD开发平台，\n如果没有正常操作完成，\n请重启AutoCAD后重试！\n如果还无法正常操作，请联系相关人员！");
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return CefV8Value.CreateNull();
        }
    }
}
