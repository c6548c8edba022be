using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Orders a card list by up to three keys in priority order: tier and level highest first, id and
/// name in ascending order, unit puts the cards that are in a unit first; none adds no key.
/// </summary>
public static class CommonCardlistSort
{
	public static List<Constains.cardStruct> sort(List<Constains.cardStruct> cardList, Dictionary<int, Constains.unitStruct> unitList, Constains.sortType[] sortTypes) {
		HashSet<int> unitMembers = new HashSet<int>();
		if(unitList != null) {
			foreach(Constains.unitStruct unit in unitList.Values) {
				if(unit.memberList != null) unitMembers.UnionWith(unit.memberList.Values);
			}
		}

		IOrderedEnumerable<Constains.cardStruct> ordered = cardList.OrderBy(x => 0);
		foreach(Constains.sortType key in sortTypes) {
			switch(key) {
			case Constains.sortType.tier:
			case Constains.sortType.level:
				ordered = ordered.ThenByDescending(x => x.getSortType(key));
				break;
			case Constains.sortType.id:
			case Constains.sortType.name:
				ordered = ordered.ThenBy(x => x.getSortType(key));
				break;
			case Constains.sortType.unit:
				ordered = ordered.ThenByDescending(x => unitMembers.Contains(x.id));
				break;
			}
		}
		return ordered.ToList();
	}
}
