// Stand-in for part of the Revit API (Autodesk.Revit.DB.ExtensibleStorage): schemas with simple double fields, and
// entities that store a field's value in internal units and give it back in any display unit the field's unit type allows.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
  public class FieldBuilder
  {
    internal FieldBuilder() { Field = new Field(); }
    internal Field Field { get; }
    public FieldBuilder SetUnitType(UnitType unitType) { Field.UnitType = unitType; return this; }
  }

  public class SchemaBuilder
  {
    private readonly Schema schema;
    public SchemaBuilder(Guid guid) { schema = new Schema(guid); }
    public SchemaBuilder SetSchemaName(string name) { schema.SchemaName = name; return this; }
    public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
    {
      // Only double fields are accepted here, while Revit's schemas also take int, bool, string,
      // XYZ, ElementId, Guid and other types.
      if (fieldType != typeof(double))
        throw new ArgumentException("Only double fields are kept.");
      var builder = new FieldBuilder();
      schema.Fields.Add(fieldName, builder.Field);
      return builder;
    }
    public Schema Finish() { Schema.Registered[schema.GUID] = schema; return schema; }
  }

  public class Field
  {
    internal Field() { }
    internal UnitType UnitType { get; set; } = UnitType.UT_Undefined;
    public bool CompatibleDisplayUnitType(DisplayUnitType displayUnit) => UnitTable.Compatible(UnitType, displayUnit);
  }

  public class Schema
  {
    internal static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
    internal readonly Dictionary<string, Field> Fields = new Dictionary<string, Field>();
    internal Schema(Guid guid) { GUID = guid; }

    public Guid GUID { get; }
    internal string SchemaName { get; set; }
    public Field GetField(string fieldName) => Fields.TryGetValue(fieldName, out Field f) ? f : null;
    /// <summary>
    /// This only unregisters the schema and ignores the permission flag, while Revit also erases
    /// the schema's entities from open documents.
    /// </summary>
    public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission) => Registered.Remove(schema.GUID);
  }

  public class Entity
  {
    private readonly Dictionary<string, double> values = new Dictionary<string, double>();
    public Entity(Schema schema) { Schema = schema; }
    public Schema Schema { get; }

    public void Set(string fieldName, double value, DisplayUnitType displayUnit)
    {
      CheckUnit(fieldName, displayUnit);
      values[fieldName] = UnitUtils.ConvertToInternalUnits(value, displayUnit);
    }

    public T Get<T>(string fieldName, DisplayUnitType displayUnit)
    {
      CheckUnit(fieldName, displayUnit);
      if (typeof(T) != typeof(double))
        throw new ArgumentException("Only double fields are kept.");
      values.TryGetValue(fieldName, out double value);
      return (T)(object)UnitUtils.ConvertFromInternalUnits(value, displayUnit);
    }

    private void CheckUnit(string fieldName, DisplayUnitType displayUnit)
    {
      Field field = Schema.GetField(fieldName) ?? throw new ArgumentException("No field " + fieldName + ".");
      if (!field.CompatibleDisplayUnitType(displayUnit))
        throw new ArgumentException(displayUnit + " is not a unit of field " + fieldName + ".");
    }
  }
}
