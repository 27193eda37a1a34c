/*
 * Runs the bootstrap test program and checks that it exits with code 0 and prints its line.
 */
using Xunit;

namespace Backend.Tests
{
    public class BootstrapTestTests
    {
        [Fact]
        public void PrintsItsLineAndExitsZero()
        {
            var (code, output) = Run.Program("ARGENT_BOOTSTRAP_TESTSHARP.exe");
            Assert.Equal(0, code);
            Assert.Contains("C# Testing Program", output);
        }
    }
}
