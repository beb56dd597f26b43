/*
 * Flattens an object graph into indented two-column CSV using reflection. ModelToCsv starts
 * ObjectToCsv at depth zero, and ObjectToCsv writes a name,value line for each non-null
 * System-namespace property and recurses into other objects. List<T> properties are handed to
 * HandleList. Depth shows as leading commas, one per nesting level, and EscapeCsv quotes values
 * where needed.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class ModelToCsvService:IModelToCsvService
    {
        public string ModelToCsv(object model)
        {
            // Zero leading commas puts top-level properties in the first column.
            int comas = 0;
            return (ObjectToCsv(model, comas));

        }
        public string ObjectToCsv(object model, int commas)
        {

            var builder = new StringBuilder();
            var modelType = model.GetType();
            // DeclaredProperties covers only members declared on the runtime type itself, so
            // inherited ones are skipped; for a LateralFlowTestResultDTO, matched by type name
            // alone, GetProperties is used instead so that its public inherited PortalApiModel
            // members are included.
            var properties = modelType.GetTypeInfo().DeclaredProperties.ToArray();
            var testResult = "LateralFlowTestResultDTO";
            if (model.GetType().Name.Equals(testResult))
            {
                properties = typeof(LateralFlowTestResultDTO).GetProperties().ToArray();
            }
            for (int i = 0; i < properties.Length; i++)
            {
                var value = properties[i].GetValue(model, null);
                if (value != null)
                {
                    // Strings, numbers, DateTime and other System types count as scalars; List<T>
                    // lives in System.Collections.Generic, so it falls through to the else branch.
                    if (value.GetType().Namespace.Equals("System"))
                    {
                        for (int j = 0; j < commas; j++)
                        {
                            builder.Append(",");
                        }
                        // Example at depth 1: a Name property holding a,b gives the line
                        // ,Name,"a,b".
                        builder.Append(properties[i].Name);
                        builder.Append(",");
                        builder.Append(EscapeCsv(value.ToString()));
                        builder.Append("\n");
                    }
                    else
                    {
                        if (IsList(value))
                        {
                            for (int j = 0; j < commas; j++)
                            {
                                builder.Append(",");
                            }
                            builder.Append(properties[i].Name);
                            var listItems = value as IList;
                            // List items go one level deeper; no newline follows the name, because
                            // HandleList starts every item with one.
                            builder.Append(HandleList(listItems,commas + 1));
                        }
                        else {
                            for (int j = 0; j < commas; j++)
                            {
                                builder.Append(",");
                            }
                            // A nested object's name stands alone on its line, and its properties
                            // follow one comma further in, e.g. Child, then ,Id,5.
                            builder.Append(properties[i].Name);
                            builder.Append("\n");
                            builder.Append(ObjectToCsv(value, commas + 1));
                        }
                        
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// A null list gives an empty string. Each scalar item gets its own indented line, with a
        /// newline only after the last one, so Tags holding x and y prints Tags, ,x and ,y on three
        /// lines. Object items are written by ObjectToCsv at this same depth, so an empty line
        /// separates consecutive items.
        /// </summary>
        public string HandleList(IList list, int commas) {
            var builder = new StringBuilder();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].GetType().Namespace.Equals("System"))
                    {
                        builder.Append("\n");
                        for (int j = 0; j < commas; j++)
                        {
                            builder.Append(",");
                        }
                        builder.Append(EscapeCsv(list[i].ToString()));
                        if (i == list.Count - 1)
                        {
                            builder.Append("\n");
                        }
                    }
                    else {
                        builder.Append("\n");
                        builder.Append(ObjectToCsv(list[i], commas));
                    }
                }
                
            }
            return builder.ToString();
             
        }

        /// <summary>
        /// Quotes the text only when it contains a comma, a quote or a line break, and doubles any
        /// inner quotes: a"b becomes "a""b"; other text and null are returned unchanged.
        /// </summary>
        private static string EscapeCsv(string text)
        {
            if (text == null || text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0)
                return text;
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Returns true only for List&lt;T&gt; itself, because the generic definition must be
        /// assignable from List&lt;&gt;; an ObservableCollection such as Interpretations, or any
        /// other IList, is handled as a nested object instead.
        /// </summary>
        public bool IsList(object o)
        {
            if (o == null)
                return false;

            return o is IList &&
                    o.GetType().GetTypeInfo().IsGenericType &&
                   o.GetType().GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>));
        }
    }
}
