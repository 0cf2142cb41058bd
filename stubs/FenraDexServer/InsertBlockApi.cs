// Small working replacement of the product's document server: the serial numbers of a title block about to be inserted
// (FrmInsertBlock.LoadCustomPropertyValues, when USE_CUSTOM_PROPERTYVALUES is YES): per template, the properties that
// table cadjt_customprops numbers, each the drawing's next serial (serialNum + 1) after its prefix, zero-padded to digits.
// The block properties' dictionary (com.bim.cad.propertyDic, read when a user is picked for a property): per property code,
// the properties that take the user's sign (modifydby) and the date (changedate), table cadjt_propertydic.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace FenraDexServer
{
    static class InsertBlockApi
    {
        public static void Register()
        {
            Api.On("BIM.IDrawingProperty.GetDrawingCustomPropertyValues", r =>
            {
                int next = Store.Int(r["serialNum"]) + 1;
                return Api.Rows(Store.T("cadjt_customprops").Where(p => Store.Same(p["templateID"], r["templateid"])).Select(p => new JObject
                {
                    ["propertyName"] = p["propertyName"],
                    ["PropertyValue"] = Store.Str(p["prefix"]) + next.ToString().PadLeft(Store.Int(p["digits"]), '0'),
                    ["UserCodeAttriTag"] = ""
                }), new[] { "propertyName", "PropertyValue", "UserCodeAttriTag" });
            });
            Api.On("com.bim.cad.propertyDic", r => Api.RowsT(Store.T("cadjt_propertydic").Rows, new[] { "code", "modifydby", "changedate" }));
        }
    }
}
