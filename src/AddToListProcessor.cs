using Common;
using Common.Utils;

/// <summary>Adds every defender it is given to a list; never stops the traversal.</summary>
public class AddToListProcessor : Processor<Defender> {
    private readonly SimpleList<Defender> list;

    public AddToListProcessor(SimpleList<Defender> list) {
        this.list = list;
    }

    public bool Process(Defender defender) {
        list.Add(defender);
        return false;
    }
}
