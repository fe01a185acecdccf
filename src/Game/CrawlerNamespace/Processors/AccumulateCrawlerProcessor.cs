/*
 * Collects each crawler passed to Process into a list, which callers read through Count and GetAt
 * and empty with Clear between uses.
 */
using Common;
using Common.Utils;

namespace Game.CrawlerNamespace.Processors {

public class AccumulateCrawlerProcessor : Processor<Crawler> {

	private readonly SimpleList<Crawler> list;

	public AccumulateCrawlerProcessor() {
		list = new SimpleList<Crawler>();
	}

    public bool Process(Crawler crawler) {
		list.Add(crawler);
		return false;
	}

	public void Clear() {
		list.Clear();
	}

	public int Count {
		get {
			return list.Count;
		}
	}

	public Crawler GetAt(int index) {
		return list[index];
	}
}

}
