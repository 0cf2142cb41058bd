using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex {
    /// <summary>
    /// Description of AcadProduct.
    /// </summary>
    public class AcadProduct {
        /// <summary>
        /// The constructor has no state or side effects.
        /// </summary>
        public AcadProduct() {
        }
    }
}
