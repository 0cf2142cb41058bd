// Small working replacement of the product's document server: the review points of Check/CheckService.asmx over table
// echeck_points (fw_echeck_points): a drawing's check list (GetDwgCheckList).
using System.Linq;

namespace FenraDexServer
{
    static class ECheckPointApi
    {
        static Tbl Points { get { return Store.T("echeck_points"); } }

        public static void Register()
        {
            // The drawing's live review points, oldest first.
            Api.On("GetDwgCheckList", r => Api.Rows(Points.Where(p => Store.Same(p["CheckFileID"], r["FileID"]) && Store.Int(p["IsDelete"]) == 0)
                .OrderBy(p => Store.Str(p["AddTime"])), new[] { "id", "LinkBlockName", "text", "Check_UserName", "AddTime", "yzBIM_ProofStatus" }));
        }
    }
}
