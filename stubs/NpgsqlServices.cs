// Stand-in for an EF6 provider for PostgreSQL (none is served by NuGet here): an EF6 DbProviderServices
// with its provider manifest that turns the command trees of this service's jobs (a filtered query, an
// insert returning its generated key, a call of a store function) into PostgreSQL SQL and hands them to
// Npgsql. Registered in Web.config; only what these jobs need.
namespace Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Npgsql;

    public class NpgsqlServices : DbProviderServices
    {
        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        /// <summary>
        /// The manifest token is fixed here and the connection is never consulted, whereas a real
        /// provider derives it from the server's version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "15";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new Manifest();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree)
        {
            var command = new NpgsqlCommand();
            foreach (var parameter in tree.Parameters)
                command.Parameters.Add(new NpgsqlParameter { ParameterName = parameter.Key });
            command.CommandText = new SqlWriter { Command = command }.Write(tree);
            return CreateCommandDefinition(command);
        }
    }

    class SqlWriter
    {
        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string> {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.And, " AND " }, { DbExpressionKind.Or, " OR " } };

        public NpgsqlCommand Command;

        public string Write(DbCommandTree tree)
        {
            switch (tree) {
                case DbQueryCommandTree query:
                    return Sql(query.Query);
                case DbFunctionCommandTree function:
                    return "SELECT * FROM " + Q(function.EdmFunction.Name) + "(" + string.Join(", ", function.Parameters.Select(p => "@" + p.Key)) + ")";
                case DbInsertCommandTree insert:
                    var sets = insert.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + Q(((DbScanExpression)insert.Target.Expression).Target.Name) + " AS " + Q(insert.Target.VariableName) +
                        " (" + string.Join(", ", sets.Select(s => Q(((DbPropertyExpression)s.Property).Property.Name))) +
                        ") VALUES (" + string.Join(", ", sets.Select(s => Sql(s.Value))) + ")" +
                        (insert.Returning == null ? "" : " RETURNING " + Columns((DbNewInstanceExpression)insert.Returning));
            }
            // Only query, function and insert trees are translated, and Sql accepts only the
            // listed expression kinds with =, AND and OR; anything else throws
            // NotSupportedException, unlike a full EF6 provider.
            throw new NotSupportedException(tree.CommandTreeKind.ToString());
        }

        string Sql(DbExpression e)
        {
            switch (e) {
                case DbProjectExpression project:
                    return "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input);
                case DbFilterExpression filter:
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbScanExpression scan:
                    return "SELECT * FROM " + Q(scan.Target.Name);
                case DbPropertyExpression property:
                    return Sql(property.Instance) + "." + Q(property.Property.Name);
                case DbVariableReferenceExpression variable:
                    return Q(variable.VariableName);
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbConstantExpression constant:
                    return "@" + Command.Parameters.AddWithValue("p" + Command.Parameters.Count, constant.Value).ParameterName;
                case DbNullExpression _:
                    return "NULL";
                case DbIsNullExpression isNull:
                    return "(" + Sql(isNull.Argument) + " IS NULL)";
                case DbBinaryExpression binary when Operators.ContainsKey(e.ExpressionKind):
                    return "(" + Sql(binary.Left) + Operators[e.ExpressionKind] + Sql(binary.Right) + ")";
            }
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string From(DbExpressionBinding binding) => "(" + Sql(binding.Expression) + ") AS " + Q(binding.VariableName);

        string Columns(DbNewInstanceExpression row) => string.Join(", ", row.Arguments.Select((a, i) =>
            Sql(a) + " AS " + Q(((RowType)row.ResultType.EdmType).Properties[i].Name)));

        static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    class Manifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// Only four store types are declared, so an EDM type such as Decimal or Int64 has no
        /// match, and First in GetStoreType throws InvalidOperationException.
        /// </summary>
        const string Types = @"<ProviderManifest Namespace=""PostgreSQL"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
            <Type Name=""int4"" PrimitiveTypeKind=""Int32"" /><Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
            <Type Name=""text"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength DefaultValue=""1073741823"" Constant=""true"" />
                <Unicode DefaultValue=""true"" Constant=""true"" /><FixedLength DefaultValue=""false"" Constant=""true"" /></FacetDescriptions></Type>
            <Type Name=""timestamp"" PrimitiveTypeKind=""DateTime""><FacetDescriptions><Precision DefaultValue=""6"" Constant=""true"" /></FacetDescriptions></Type>
            </Types></ProviderManifest>";

        public Manifest() : base(XmlReader.Create(new StringReader(Types))) { }

        public override TypeUsage GetEdmType(TypeUsage storeType) =>
            TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));

        public override TypeUsage GetStoreType(TypeUsage edmType) =>
            TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind));

        protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException(informationType);
    }
}
