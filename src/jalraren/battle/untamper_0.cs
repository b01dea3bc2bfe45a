/*
 * Contract for putting and getting an int value at an int position.
 */
namespace jalraren.battle {
	public interface untamper_0 {
		void put(int pos, int value);
		int get(int pos);
	}
}
