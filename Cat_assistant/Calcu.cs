/*
 * Declares an empty class with no members or behavior.
 */
using System.Windows;

namespace Cat_assistant
{
    class Calcu
    {
       
    }
}
