    namespace JalvaRel.Setup.Standard
    {
        /// <summary>
        /// Stored as one byte in device memory, so values must stay within 0 to 255.
        /// </summary>
        public enum ElementTypeBdmMainStruct : byte
        {
            // Пустой элемент
            EmptyElement = 0,

            // Присоединение слева направо
            LR = 1,

            // Присоединение сврху вниз 
            TB = 2,

            // Присоединение слева вверх
            LT = 3,

            // Присоединение слева вниз
            LB = 4,

            // Присоединение сверху направо
            TR = 5,

            // Присоединение справа вниз 
            RB = 6,

            // Присоединение слева вверх направо 
            LTR = 7,

            // Присоединение слева вверх вниз
            LTB = 8,

            // Присоединение слева направо вниз 
            LRB = 9,

            // Присоединение сверху вправо вниз 
            TRB = 10,

            // Разрыв, присоединение сверху вниз
            BreakerTB = 11,

            // Разрыв, присоединение слева направо 
            BreakerLR = 12
        }
    }
