// Stand-in for the Script# compiler, which no registry serves. From the project's root: compiles src/ with stubs/api
// on Roslyn, prints each C# error and exits 1, or writes www/webcaster.js following Script#'s conventions.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

SyntaxTree Parse(string f) => CSharpSyntaxTree.ParseText(File.ReadAllText(f), path: f);
var src = Directory.GetFiles("src", "*.cs", SearchOption.AllDirectories).Order().Select(Parse).ToList();
var comp = CSharpCompilation.Create("Webcaster", src.Concat(Directory.GetFiles("stubs/api", "*.cs").Select(Parse)),
    null, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
var errors = comp.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error).ToList();
foreach (var d in errors)
{
    var at = d.Location.GetLineSpan();
    Console.Error.WriteLine($"{at.Path}({at.StartLinePosition.Line + 1},{at.StartLinePosition.Character + 1}): error {d.Id}: {d.GetMessage()}");
}
if (errors.Count > 0)
    return 1;
var js = new Js();
foreach (var tree in src)
    js.Unit(comp.GetSemanticModel(tree));
File.WriteAllText("www/webcaster.js", js.Output());
return 0;

class Js
{
    readonly SortedSet<string> namespaces = new();
    string defs = "", inits = "", ctors = "";
    SemanticModel m;

    public string Output() => "var " + string.Join(", ", namespaces.Select(n => n + " = {}")) + ";\n" + defs + inits + ctors;

    static string Attr(ISymbol s, string name) => s.GetAttributes().FirstOrDefault(a => a.AttributeClass.Name == name + "Attribute")?
        .ConstructorArguments.Select(c => c.Value as string).FirstOrDefault();
    static bool Has(ISymbol s, string name) => s.GetAttributes().Any(a => a.AttributeClass.Name == name + "Attribute");
    static string Name(ISymbol s) => Attr(s, "ScriptName") ?? (Has(s, "PreserveCase") ? s.Name : char.ToLowerInvariant(s.Name[0]) + s.Name[1..]);
    static string TypeName(ITypeSymbol t) => Attr(t, "ScriptName") ?? (Has(t, "IgnoreNamespace") ? "" : t.ContainingNamespace + ".") + t.Name;
    static string Default(ITypeSymbol t) => t.SpecialType == SpecialType.System_Boolean ? "false" : t.IsValueType ? "0" : "null";

    public void Unit(SemanticModel model)
    {
        m = model;
        foreach (var c in m.SyntaxTree.GetRoot().DescendantNodes().OfType<ClassDeclarationSyntax>())
            if (m.GetDeclaredSymbol(c) is var t && !Has(t, "Imported"))
                Class(c, t);
    }

    /// <summary>
    /// Base types are never read here, so a derived class gets no prototype chain to its base,
    /// unlike Script#, which emits inheritance.
    /// </summary>
    void Class(ClassDeclarationSyntax c, INamedTypeSymbol t)
    {
        var name = TypeName(t);
        if (!Has(t, "IgnoreNamespace"))
            namespaces.Add(t.ContainingNamespace.ToDisplayString());
        var fields = "";
        foreach (var v in c.Members.OfType<FieldDeclarationSyntax>().SelectMany(f => f.Declaration.Variables))
        {
            var f = (IFieldSymbol)m.GetDeclaredSymbol(v);
            if (f.IsConst)
                continue;
            var init = $"{Name(f)} = {(v.Initializer == null ? Default(f.Type) : E(v.Initializer.Value))};\n";
            if (f.IsStatic)
                inits += name + "." + init;
            else
                fields += "this." + init;
        }
        defs += $"{(name.Contains('.') ? "" : "var ")}{name} = function() {{\n{fields}}};\n{name}.$name = \"{t.ToDisplayString()}\";\n";
        foreach (var d in c.Members.OfType<BaseMethodDeclarationSyntax>().Where(d => d.Body != null))
        {
            var s = m.GetDeclaredSymbol(d);
            var body = Block(d.Body);
            if (s.MethodKind == MethodKind.StaticConstructor)
                ctors += $"(() => {body})();\n";
            else
                defs += $"{name}{(s.IsStatic ? "" : ".prototype")}.{Name(s)} = function({Params(d.ParameterList)}) {body};\n";
        }
    }

    static string Params(BaseParameterListSyntax p) => p == null ? "" : string.Join(", ", p.Parameters.Select(x => x.Identifier.Text));

    string Block(BlockSyntax b) => "{\n" + string.Concat(b.Statements.Select(s => S(s) + "\n")) + "}";

    /// <summary>
    /// Only blocks, expression statements, local declarations, return, if and foreach are
    /// translated; while, for, switch, try and throw raise NotSupportedException, whereas Script#
    /// compiles them.
    /// </summary>
    string S(StatementSyntax s) => s switch
    {
        BlockSyntax b => Block(b),
        ExpressionStatementSyntax e => E(e.Expression) + ";",
        LocalDeclarationStatementSyntax d => "let " + string.Join(", ", d.Declaration.Variables.Select(v =>
            v.Identifier.Text + (v.Initializer == null ? "" : " = " + E(v.Initializer.Value)))) + ";",
        ReturnStatementSyntax r => "return" + (r.Expression == null ? "" : " " + E(r.Expression)) + ";",
        IfStatementSyntax i => $"if ({E(i.Condition)}) {S(i.Statement)}" + (i.Else == null ? "" : " else " + S(i.Else.Statement)),
        ForEachStatementSyntax f => $"for (const $e = ss.enumerate({E(f.Expression)}); $e.moveNext();) {{\nlet {f.Identifier.Text} = $e.current;\n{S(f.Statement)}\n}}",
        _ => throw Unsupported(s),
    };

    static Exception Unsupported(SyntaxNode n) => new NotSupportedException($"{n.GetLocation().GetLineSpan()}: {n.Kind()}");

    ISymbol Sym(SyntaxNode x) => m.GetSymbolInfo(x).Symbol;

    static string Lit(object v) => v switch
    {
        null => "null",
        bool b => b ? "true" : "false",
        string or char => JsonSerializer.Serialize(v.ToString()),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture),
    };

    // {this} and {0}, {1}, ... in an alias or Script.Literal stand for the receiver and the arguments.
    static string Fill(string template, string receiver, List<string> args) =>
        Regex.Replace(template, @"\{(\w+)\}", g => g.Groups[1].Value == "this" ? receiver : args[int.Parse(g.Groups[1].Value)]);

    string Receiver(ISymbol s, ExpressionSyntax x) =>
        s.IsStatic ? TypeName(s.ContainingType) : x is MemberAccessExpressionSyntax a ? E(a.Expression) : "this";

    string E(ExpressionSyntax x)
    {
        var constant = m.GetConstantValue(x);
        if (constant.HasValue)
            return Lit(constant.Value);
        switch (x)
        {
            case ParenthesizedExpressionSyntax p: return "(" + E(p.Expression) + ")";
            case CastExpressionSyntax c: return E(c.Expression);
            case ThisExpressionSyntax: return "this";
            case TypeOfExpressionSyntax t: return TypeName(m.GetTypeInfo(t.Type).Type);
            case SimpleNameSyntax or MemberAccessExpressionSyntax:
                var s = Sym(x);
                if (s is ILocalSymbol or IParameterSymbol)
                    return s.Name;
                var alias = Attr(s, "ScriptAlias");
                return alias != null ? Fill(alias, Receiver(s, x), new()) : Receiver(s, x) + "." + Name(s);
            case InvocationExpressionSyntax i: return Call(i);
            case ObjectCreationExpressionSyntax o: return New(o);
            case AnonymousFunctionExpressionSyntax f:
                var ps = f switch
                {
                    SimpleLambdaExpressionSyntax l => l.Parameter.Identifier.Text,
                    ParenthesizedLambdaExpressionSyntax l => Params(l.ParameterList),
                    AnonymousMethodExpressionSyntax a => Params(a.ParameterList),
                    _ => throw Unsupported(f),
                };
                return $"({ps}) => " + (f.Body is BlockSyntax body ? Block(body) : "(" + E((ExpressionSyntax)f.Body) + ")");
            case BinaryExpressionSyntax b:
                var op = b.OperatorToken.Text;
                return $"{E(b.Left)} {(op is "==" or "!=" ? op + "=" : op)} {E(b.Right)}";
            case AssignmentExpressionSyntax a: return $"{E(a.Left)} {a.OperatorToken.Text} {E(a.Right)}";
            case PrefixUnaryExpressionSyntax u: return u.OperatorToken.Text + E(u.Operand);
            case PostfixUnaryExpressionSyntax u: return E(u.Operand) + u.OperatorToken.Text;
            case ConditionalExpressionSyntax q: return $"{E(q.Condition)} ? {E(q.WhenTrue)} : {E(q.WhenFalse)}";
            case ElementAccessExpressionSyntax e: return $"{E(e.Expression)}[{E(e.ArgumentList.Arguments[0].Expression)}]";
        }
        // Expressions not matched above, such as is, as or array creation, raise
        // NotSupportedException here, whereas Script# compiles them.
        throw Unsupported(x);
    }

    string Call(InvocationExpressionSyntax i)
    {
        var s = (IMethodSymbol)Sym(i);
        var args = i.ArgumentList.Arguments.Select(a => E(a.Expression)).ToList();
        var list = "(" + string.Join(", ", args) + ")";
        if (s.MethodKind == MethodKind.DelegateInvoke)
            return E(i.Expression) + list;
        if (s.ContainingType.Name == "Script" && s.Name == "Literal")
            return Fill((string)m.GetConstantValue(i.ArgumentList.Arguments[0].Expression).Value, null, args.Skip(1).ToList());
        var alias = Attr(s, "ScriptAlias");
        if (alias == null)
            return Receiver(s, i.Expression) + "." + Name(s) + list;
        return alias.Contains('{') ? Fill(alias, Receiver(s, i.Expression), args) : alias + list;
    }

    // new of an Object or Array type with a params constructor is a literal: name/value pairs or an array.
    string New(ObjectCreationExpressionSyntax o)
    {
        var c = (IMethodSymbol)Sym(o);
        var args = o.ArgumentList.Arguments.Select(a => E(a.Expression));
        var name = TypeName(c.ContainingType);
        return c.Parameters.LastOrDefault()?.IsParams != true ? $"new {name}({string.Join(", ", args)})"
            : name == "Object" ? "{" + string.Join(", ", args.Chunk(2).Select(p => $"[{p[0]}]: {p[1]}")) + "}"
            : "[" + string.Join(", ", args) + "]";
    }
}
