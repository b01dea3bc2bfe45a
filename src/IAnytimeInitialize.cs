/// <summary>
/// Two hooks, one called before a data load and one after the load has finished.
/// </summary>
public interface IAnytimeInitialize {
	void prependDataLoad();
	void postDataLoaded();
}
