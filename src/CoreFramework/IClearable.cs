/*
 * Contract with two calls: RegisterClearable to enrol, then ClearData to wipe.
 */
namespace CoreFramework {
    public interface IClearable {
        void RegisterClearable();

        void ClearData();
    }
}
