public interface IFillableFromTable
{
	bool FillFromTable(Table table);
}
