/*
 * Hours of the day as byte values 0 to 23. Each member equals its hour number, so casting a byte
 * hour gives the matching member directly.
 */
namespace Valbetra.Dornezo.Configurator.Models
{
    public enum Hours : byte
    {
        H0 = 0,

        H1 = 1,

        H2 = 2,

        H3 = 3,

        H4 = 4,
        
        H5 = 5,
        
        H6 = 6,
        
        H7 = 7,
        
        H8 = 8,
        
        H9= 9,
        
        H10 = 10,
        
        H11 = 11,
        
        H12 = 12,
        
        H13 = 13,
        
        H14 = 14,
        
        H15 = 15,

        H16 = 16,
        
        H17 = 17,
        
        H18 = 18,
        
        H19 = 19,
        
        H20 = 20,
        
        H21 = 21,
        
        H22 = 22,
        
        H23 = 23
    }
}
