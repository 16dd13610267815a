using System.Runtime.CompilerServices;

// Тесты работают с внутренними моделями представления (PayerDataViewModel, LastQuarterInfoViewModel)
[assembly: InternalsVisibleTo("VELLABEX.Nabivalka.PU6.Tests")]
