using System.Reflection;

public class ConstsBase : IFillableFromTable
{
    bool IFillableFromTable.FillFromTable(Table table)
    {
        if (table.rows.Count == 0 || table.rows[0].cells.Count < 2)
        {
            return false;
        }

        string valueHeader = table.rows[0].cells[1];
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (table.FindRow(field.Name) != null && table.GetValue(valueHeader) != string.Empty)
            {
                field.SetValue(this, table.GetValueOfType(valueHeader, field.FieldType));
            }
        }
        return true;
    }
}
