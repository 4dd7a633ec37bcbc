/*
 * Document view model that adds one LED field, created with the document and exposed read-only.
 */
namespace DispManager.ViewModel {
    using DispManager.Components.Storage;
    
    public class MyXCDispDocVM : DocumentVM {
        LedFieldVM _ledFieldForwd = new LedFieldVM();

        public MyXCDispDocVM(DisplayInfo dispInfo) : base(dispInfo) {
        }

        public LedFieldVM LedFieldForwd {
            get { return _ledFieldForwd; }
        }
    }
}
