/*
 * Converts Query objects to and from XML elements whose names and most looked-up attributes sit in
 * the Namespace URI. Serialize writes one query element with its kind in the type attribute, then
 * child elements for order, joins, description, top and conditions. Deserialize reads that type
 * first to pick SaveCommand, DeleteCommand or SelectQuery, then fills it from the remaining
 * attributes and children. Both directions share one condition layout (type, leftExpression and
 * per-kind attributes), handled by SerializeWherePredicate and DeserializeWherePredicate, and used
 * both for where conditions and for join conditions.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Ixnerix.Solvorix.Core.Sql;

namespace Ixnerix.Solvorix.Core.Metadata.Serialization
{
	#region QuerySerializer
	/// <summary>
	/// Contains methods for serializing and deserializing a <see cref="Ixnerix.Solvorix.Core.Sql.Query"/> instance.
	/// </summary>
	public static class QuerySerializer
	{
		/// <summary>
		/// Gets the query namespace.
		/// </summary>
		/// <value>The query namespace.</value>
		public static string Namespace {
			get {
				return "http://www.solvorix.eu/schemas/solvorix.query.xsd";
			}
		}
		public static string Prefix {
			get {
				return "solvorix-query";
			}
		}
		#region Deserialize methods
		/// <summary>
		/// Deserializes the specified node from an xml document.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>A new instance of <see cref="Query"/></returns>
		/// <exception cref="SolvorixSerializationException">Thrown when the node argument is null or is not a query node.</exception>
		public static Query Deserialize(XmlNode node) {
			// The element is matched by local name only, so any prefix or namespace on the query
			// element passes this check.
			if (node == null || node.LocalName != "query")
				throw new SolvorixSerializationException("Error deserializing a query, either the tag name is not query, or the node is null.");
			// ret stays null until the type attribute, looked up in Namespace, selects a kind;
			// that attribute must be present, since the indexer returns null for a missing one and
			// reading .Value then throws.
			Query ret = null;
			//we start off with the type of query to spawn.
			switch (node.Attributes["type", Namespace].Value) {
				case "save":
					ret = new SaveCommand();
					break;
				case "delete":
					ret = new DeleteCommand();
					break;
				case "reader":
					ret = new SelectQuery();
					// Only direct children named orderBy and joins are read here; condition
					// children of the same node are picked up later by DeserializeWhereExpression.
					foreach (XmlNode childNode in node.ChildNodes) {
						if (childNode.LocalName == "orderBy")
							((SelectQuery)ret).OrderBy = DeserializeOrderByClause(childNode);
						else if (childNode.LocalName == "joins") {
							foreach (XmlNode joinNode in childNode.ChildNodes) {
								((SelectQuery)ret).Joins.Add(DeserializeJoins(joinNode));
							}
						}
					}
					break;
			}
			// t is compared with exact types below, so each attribute applies only when the
			// created object is exactly that class; for example, columns is ignored on a save
			// query.
			Type t = ret.GetType();
			// This loop matches attributes by LocalName alone, without checking Namespace, unlike
			// the indexer lookups used elsewhere in this class.
			foreach (XmlAttribute xmlAttr in node.Attributes) {
				if (xmlAttr.LocalName == "type") {
					continue; //we already checked this one  
				}
				if (xmlAttr.LocalName == "table")
					ret.Table = xmlAttr.Value;
				// Boolean.Parse accepts the "True" and "False" text that bool.ToString writes,
				// ignoring case, and throws FormatException on any other text.
				if (xmlAttr.LocalName == "outputInserted" && t == typeof(SaveCommand))
					((SaveCommand)ret).OutputInserted = Boolean.Parse(xmlAttr.Value);
				if (xmlAttr.LocalName == "forUpdate" && t == typeof(SaveCommand))
					((SaveCommand)ret).ForUpdate = Boolean.Parse(xmlAttr.Value);
				if (xmlAttr.LocalName == "distinctValues" && t == typeof(SelectQuery))
					((SelectQuery)ret).DistinctValues = Boolean.Parse(xmlAttr.Value);
				if (xmlAttr.LocalName == "withLock" && t == typeof(SelectQuery))
					((SelectQuery)ret).WithLock = Boolean.Parse(xmlAttr.Value);
				if (xmlAttr.LocalName == "withRowLock" && t == typeof(SaveCommand))
					((SaveCommand)ret).WithRowLock = Boolean.Parse(xmlAttr.Value);
				if (xmlAttr.LocalName == "columns" && t == typeof(SelectQuery)) {
					// RemoveEmptyEntries drops empty pieces, so "Id,,Name" gives Id and Name;
					// pieces are not trimmed.
					string[] vals = xmlAttr.Value.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (vals.Length > 0) {
						((SelectQuery)ret).Columns.AddRange(vals);
					}
				}
			}

			// Runs for every query kind, so save and delete queries get their conditions too; join
			// conditions sit one level deeper, inside join elements, and are not collected here.
			ret.WhereExpression = DeserializeWhereExpression(node);
			return ret;
		}
		/// <summary>
		/// Builds one Join from a join element: joinedTable is required, outer is optional and
		/// leaves the Join's own default when absent, and each direct condition child becomes a
		/// join condition.
		/// </summary>
		public static Join DeserializeJoins(XmlNode node) {
			Join ret = new Join(node.Attributes["joinedTable", Namespace].Value);
			if (node.Attributes["outer", Namespace] != null)
				ret.Outer = Boolean.Parse(node.Attributes["outer", Namespace].Value);
			foreach (XmlNode childNode in node.ChildNodes) {
				if (childNode.LocalName == "condition")
					ret.Conditions.Add(DeserializeWherePredicate(childNode));
			}
			return ret;
		}
		public static OrderBy DeserializeOrderByClause(XmlNode node) {
			OrderBy ret = new OrderBy();
			// The direction attribute is in Namespace, as the writer puts it. Enum.Parse is
			// case-sensitive and throws on a name that is not a SortDirection member.
			if (node.Attributes["direction", Namespace]!=null)
				ret.Direction = (SortDirection)Enum.Parse(typeof(SortDirection), node.Attributes["direction", Namespace].Value);
			// Each column child element names one column, as SerializeOrderByFragment writes them.
			List<string> columns = new List<string>();
			foreach (XmlNode columnNode in node.ChildNodes)
				if (columnNode.LocalName == "column")
					columns.Add(columnNode.Attributes["name", Namespace].Value);
			// When no column children exist, Columns is left as the new OrderBy set it.
			if (columns.Count > 0)
				ret.Columns = columns.ToArray();
			return ret;
		}
		/// <summary>
		/// Deserializes the where whereExpression.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>A new instance of <see cref="WhereExpression"/>.</returns>
		public static WhereExpression DeserializeWhereExpression(XmlNode node) {
			// Only direct condition children are read, in document order, each added through
			// AddCondition; a node with none yields an empty expression.
			WhereExpression ret = new WhereExpression();
			foreach (XmlNode childNode in node.ChildNodes) {
				if (childNode.LocalName == "condition")
					ret.AddCondition(DeserializeWherePredicate(childNode));
			}
			return ret;
		}
		/// <summary>
		/// Deserializes the condition.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns></returns>
		public static WherePredicate DeserializeWherePredicate(XmlNode node) {
			WherePredicate ret = null;
			// The type attribute decides the predicate subclass; a value outside the four cases
			// leaves ret null.
			switch (node.Attributes["type", Namespace].Value) {
				case "between":
					ret = new BetweenPredicate();
					if (node.Attributes["begin", Namespace] != null)
						((BetweenPredicate)ret).Begin = node.Attributes["begin", Namespace].Value;
					if (node.Attributes["end", Namespace] != null)
						((BetweenPredicate)ret).End = node.Attributes["end", Namespace].Value;
					break;
				case "classic":
					ret = new ClassicPredicate();
					// rightValue is optional; rightExpression falls back to "@0" when absent, and
					// trueIf falls back to default(Operators), otherwise parsed by the
					// case-sensitive Enum.Parse.
					if (node.Attributes["rightValue", Namespace] != null)
						((ClassicPredicate)ret).RightValue = node.Attributes["rightValue", Namespace].Value;
					((ClassicPredicate)ret).RightExpression = node.Attributes["rightExpression", Namespace] == null ? ((ClassicPredicate)ret).RightExpression = "@0" : node.Attributes["rightExpression", Namespace].Value;
					((ClassicPredicate)ret).Operator = node.Attributes["trueIf", Namespace] != null ? (Operators)Enum.Parse(typeof(Operators), node.Attributes["trueIf", Namespace].Value) : default(Operators);
					break;
				case "isNull":
					ret = new IsNullPredicate();
					break;
				case "like":
					// Unlike the classic case, rightExpression has no fallback here and must be
					// present.
					ret = new LikePredicate();
					((LikePredicate)ret).RightExpression = node.Attributes["rightExpression", Namespace].Value;
					break;
				default:
					break;
			}
			// leftExpression is read for every kind; negate is optional, matching
			// SerializeWherePredicate, which writes it only when true.
			ret.LeftExpression = node.Attributes["leftExpression", Namespace].Value;
			if (node.Attributes["negate", Namespace] != null)
				ret.Negate = Boolean.Parse(node.Attributes["negate", Namespace].Value);

			return ret;
		}
		#endregion
		#region Serialize methods
	
		/// <summary>
		/// Writes one query element for the instance; a null instance writes nothing at all.
		/// </summary>
		public static void Serialize(XmlWriter writer, Object instance) {
			if (instance == null)
				return;
			var q = instance as Query;

			writer.WriteStartElement("query", QuerySerializer.Namespace);
			if (!String.IsNullOrEmpty(q.Name))
				writer.WriteAttributeString("name", Namespace, q.Name);
			writer.WriteAttributeString("table", Namespace, q.Table);
			// Every attribute must be written before the first child element, because XmlWriter
			// cannot add attributes once content has started; so the reader case writes
			// distinctValues and columns before SerializeOrderByFragment and SerializeJoins open
			// child elements.
			switch (q.QueryType) {
				case QueryType.Reader:
					writer.WriteAttributeString("type", Namespace, "reader");
					writer.WriteAttributeString("distinctValues", Namespace, ((SelectQuery)q).DistinctValues.ToString());
					writer.WriteAttributeString("columns", Namespace, ((SelectQuery)q).GetColumnsString());
					QuerySerializer.SerializeOrderByFragment(writer, ((SelectQuery)q).OrderBy);
					QuerySerializer.SerializeJoins(writer, ((SelectQuery)q).Joins);

					break;
				case QueryType.Delete:
					writer.WriteAttributeString("type", Namespace, "delete");
					break;
				case QueryType.Save:
					writer.WriteAttributeString("type", Namespace, "save");
					writer.WriteAttributeString("outputInserted", Namespace, ((SaveCommand)q).OutputInserted.ToString());
					// forUpdate tells the update command from the insert command on load.
					writer.WriteAttributeString("forUpdate", Namespace, ((SaveCommand)q).ForUpdate.ToString());
					break;
			}
			if (!String.IsNullOrEmpty(q.Description))
				writer.WriteElementString("description", Namespace, q.Description);
			// Description, top expression and conditions come after the switch, so for a reader
			// they follow orderBy and joins; conditions go straight into the query element, which
			// is where DeserializeWhereExpression looks for them.
			QuerySerializer.SerializeTopExpression(writer, q.TopExpression);
			QuerySerializer.SerializeWhereFragment(writer, q.WhereExpression);

			writer.WriteEndElement();

		}
		/// <summary>
		/// An empty list writes nothing, not even an empty joins wrapper; each join nests its own
		/// condition elements, keeping them apart from the query's where conditions.
		/// </summary>
		public static void SerializeJoins(XmlWriter writer, List<Join> list) {
			if (list.Count == 0)
				return;
			writer.WriteStartElement("joins", Namespace);
			foreach (Join join in list) {
				writer.WriteStartElement("join", Namespace);
				writer.WriteAttributeString("joinedTable", Namespace, join.JoinedTable);
				writer.WriteAttributeString("type", Namespace, join.Type.ToString());
				// outer is written only when true; on read, its absence leaves the Join's default.
				if (join.Outer)
					writer.WriteAttributeString("outer", Namespace, join.Outer.ToString());
				foreach (WherePredicate whereCondition in join.Conditions)
					QuerySerializer.SerializeWherePredicate(writer, whereCondition);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		public static void SerializeWherePredicate(XmlWriter writer, WherePredicate predicate) {
			writer.WriteStartElement("condition", Namespace);
			// Types are compared exactly, so an instance of a subclass of these predicates gets no
			// type attribute, only leftExpression and negate.
			if (typeof(BetweenPredicate) == predicate.GetType()) {
				writer.WriteAttributeString("type", Namespace, "between");
				writer.WriteAttributeString("begin", Namespace, ((BetweenPredicate)predicate).Begin.ToString());
				writer.WriteAttributeString("end", Namespace, ((BetweenPredicate)predicate).End.ToString());
			}
			else if (typeof(ClassicPredicate) == predicate.GetType()) {
				writer.WriteAttributeString("type", Namespace, "classic");
				// rightValue is written only when set, matching the optional read.
				if (((ClassicPredicate)predicate).RightValue != null)
					writer.WriteAttributeString("rightValue", Namespace, ((ClassicPredicate)predicate).RightValue.ToString());
				writer.WriteAttributeString("rightExpression", Namespace, ((ClassicPredicate)predicate).RightExpression);
				writer.WriteAttributeString("trueIf", Namespace, (((ClassicPredicate)predicate)).Operator.ToString());
			}
			else if (typeof(IsNullPredicate) == predicate.GetType()) {
				writer.WriteAttributeString("type", Namespace, "isNull");
			}
			else if (typeof(LikePredicate) == predicate.GetType()) {
				writer.WriteAttributeString("type", Namespace, "like");
				writer.WriteAttributeString("rightExpression", Namespace, ((LikePredicate)predicate).RightExpression);
			}
			writer.WriteAttributeString("leftExpression", Namespace, predicate.LeftExpression);
			if (predicate.Negate)
				writer.WriteAttributeString("negate", Namespace, predicate.Negate.ToString());
			writer.WriteEndElement();
		}
		public static void SerializeWhereFragment(XmlWriter writer, WhereExpression expression) {
			if (expression.Conditions.Count == 0)
				return;
			foreach (WherePredicate whereCondition in expression.Conditions)
				QuerySerializer.SerializeWherePredicate(writer, whereCondition);
		}
		public static void SerializeOrderByFragment(XmlWriter writer, OrderBy orderBy) {
			// Skipped only when there are no columns and the direction is Ascending; for example,
			// null Columns with Descending still writes an orderBy element holding just direction.
			if (orderBy.Columns == null && orderBy.Direction == SortDirection.Ascending)
				return;
			writer.WriteStartElement("orderBy", Namespace);
			writer.WriteAttributeString("direction", Namespace, orderBy.Direction.ToString());
			if (orderBy.Columns != null) {
				for (int i = 0; i < orderBy.Columns.Length; i++) {
					writer.WriteStartElement("column", Namespace);
					writer.WriteAttributeString("name", Namespace, orderBy.Columns[i]);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
		}
		public static void SerializeTopExpression(XmlWriter writer, TopExpression expression) {
			// Skipped when all three values are at their defaults; otherwise only set values
			// become attributes, so RowCount 10 alone gives a topExpression with just
			// rowCount="10". A negative RowCount alone passes this test but fails the > 0 test
			// below, giving an empty element.
			if (!expression.WithTies &&!expression.Percent &&expression.RowCount==0)
				return;
			writer.WriteStartElement("topExpression", Namespace);
			if (expression.WithTies)
				writer.WriteAttributeString("withTies", Namespace, expression.WithTies.ToString());
			if (expression.Percent)
				writer.WriteAttributeString("percent", Namespace, expression.Percent.ToString());
			if (expression.RowCount > 0)
				writer.WriteAttributeString("rowCount", Namespace, expression.RowCount.ToString());
			writer.WriteEndElement();
		
		}
		#endregion
	}
	#endregion
}
