/*
 * Pairs a value, fixed at construction, with a settable flag that IsMarked reads back.
 */
namespace SyncLib.Shared.Utilities {
  public class Markable<T> {
    public T Obj { get; private set; }
    public bool IsMarked { get { return Mark; } }

    public bool Mark {
      get;
      set;
    }

    public Markable(T obj) {
      Obj = obj;
    }
  }
}
