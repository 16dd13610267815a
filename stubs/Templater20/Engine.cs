// Stand-in written for this project for the outside Templater20 engine (no registry serves it).
// It does the real work for the constructs the program's templates use:
// {{name}}, {{var.Member}}, {{x | Filter}}, {% for/foreach X in Y %}...{% endfor %}
// and {% if a = 1 %} / != / in (1, 5) / notin (4, 6) ... {% endif %}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Templater20.Filters;

namespace Templater20
{
    public class Engine
    {
        private static readonly Regex TagRegex = new Regex(@"\{\{(.*?)\}\}|\{%(.*?)%\}", RegexOptions.Singleline);
        private static readonly Regex ForRegex = new Regex(@"^for(?:each)?\s+(\w+)\s+in\s+([\w.]+)$");
        private static readonly Regex IfRegex = new Regex(@"^if\s+([\w.]+)\s*(!=|=|\bnotin\b|\bin\b)\s*(.*)$");
        private static readonly Dictionary<string, Type> FilterTypes = new Dictionary<string, Type>();

        public string Render(string template, ViewBag bag)
        {
            template = template ?? "";
            bag = bag ?? new ViewBag();
            List<Match> tags = TagRegex.Matches(template).Cast<Match>().ToList();
            var result = new StringBuilder();
            int pos = 0;
            for (int i = 0; i < tags.Count; i++)
            {
                Match tag = tags[i];
                result.Append(template, pos, tag.Index - pos);
                pos = tag.Index + tag.Length;
                if (tag.Groups[1].Success)
                {
                    result.Append(Output(tag.Groups[1].Value, bag));
                    continue;
                }

                string code = Regex.Replace(tag.Groups[2].Value.Trim(), @"\s+", " ");
                string keyword = code.Split(' ')[0];
                if (keyword != "for" && keyword != "foreach" && keyword != "if")
                    continue; // stray end tags and unknown statements are dropped

                int end = FindEnd(tags, i, keyword == "if");
                int bodyEnd = end < tags.Count ? tags[end].Index : template.Length;
                string body = template.Substring(pos, bodyEnd - pos);
                pos = end < tags.Count ? tags[end].Index + tags[end].Length : template.Length;
                i = end;

                if (keyword == "if")
                {
                    if (Condition(code, bag))
                        result.Append(Render(body, bag));
                }
                else
                {
                    Loop(code, body, bag, result);
                }
            }
            result.Append(template, pos, template.Length - pos);
            return result.ToString();
        }

        // Index of the tag closing the block opened at tags[start] (nested blocks of the same kind are skipped).
        private static int FindEnd(List<Match> tags, int start, bool isIf)
        {
            int depth = 0;
            for (int i = start + 1; i < tags.Count; i++)
            {
                if (!tags[i].Groups[2].Success)
                    continue;
                string keyword = tags[i].Groups[2].Value.Trim().Split(' ', '\t', '\r', '\n')[0];
                bool opens = isIf ? keyword == "if" : keyword == "for" || keyword == "foreach";
                bool closes = keyword == (isIf ? "endif" : "endfor");
                if (opens)
                    depth++;
                else if (closes && depth-- == 0)
                    return i;
            }
            return tags.Count;
        }

        private void Loop(string code, string body, ViewBag bag, StringBuilder result)
        {
            Match match = ForRegex.Match(code);
            if (!match.Success || !(Lookup(match.Groups[2].Value, bag) is IEnumerable items))
                return;
            foreach (object item in items)
            {
                var inner = new ViewBag();
                foreach (KeyValuePair<string, object> pair in bag)
                    inner[pair.Key] = pair.Value;
                inner[match.Groups[1].Value] = item;
                result.Append(Render(body, inner));
            }
        }

        private static bool Condition(string code, ViewBag bag)
        {
            Match match = IfRegex.Match(code);
            if (!match.Success)
                return false;
            string left = Convert.ToString(Lookup(match.Groups[1].Value, bag)) ?? "";
            string[] right = match.Groups[3].Value.Trim().TrimStart('(').TrimEnd(')')
                .Split(',').Select(s => s.Trim().Trim('"', '\'')).ToArray();
            switch (match.Groups[2].Value)
            {
                case "=": return left == right[0];
                case "!=": return left != right[0];
                case "in": return right.Contains(left);
                default: return !right.Contains(left);
            }
        }

        private static string Output(string expression, ViewBag bag)
        {
            string[] parts = expression.Split(new[] { '|' }, 2);
            string value = Convert.ToString(Lookup(parts[0].Trim(), bag)) ?? "";
            if (parts.Length < 2)
                return value;
            ITemplaterFilter filter = CreateFilter(parts[1].Trim());
            return filter == null ? value : filter.Filter(value);
        }

        // "name" or "name.Member" (property first, then public field); unknown names give null.
        private static object Lookup(string path, ViewBag bag)
        {
            string[] names = path.Split('.');
            if (!bag.TryGetValue(names[0], out object value))
                return null;
            for (int i = 1; i < names.Length && value != null; i++)
            {
                Type type = value.GetType();
                PropertyInfo property = type.GetProperty(names[i], BindingFlags.Public | BindingFlags.Instance);
                FieldInfo field = property == null ? type.GetField(names[i], BindingFlags.Public | BindingFlags.Instance) : null;
                value = property != null ? property.GetValue(value, null) : field?.GetValue(value);
            }
            return value;
        }

        private static ITemplaterFilter CreateFilter(string name)
        {
            Type type;
            lock (FilterTypes)
            {
                if (!FilterTypes.TryGetValue(name, out type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(LoadableTypes)
                        .FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(ITemplaterFilter).IsAssignableFrom(t));
                    if (type != null)
                        FilterTypes[name] = type;
                }
            }
            return type == null ? null : (ITemplaterFilter)Activator.CreateInstance(type, true);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
