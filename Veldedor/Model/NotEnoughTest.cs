/*
 * Plain integer addition and subtraction helpers with no state between calls.
 */
namespace Veldedor.Model
{
    public class NotEnoughTest
    {
        public int Add(int a, int b)
        {
            return a + b;
        }

        public int Subtract(int a, int b)
        {
            return a - b;
        }
    }
}
