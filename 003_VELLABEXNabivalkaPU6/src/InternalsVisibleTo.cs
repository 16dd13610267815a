// Тесты работают с внутренними моделями представления так же, как окна программы
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VELLABEX.Nabivalka.PU6.Tests")]
