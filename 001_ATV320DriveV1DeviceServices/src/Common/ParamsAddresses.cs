/*
 * Keeps two parallel arrays, addresses and the parameters at the same positions. A null parameter
 * marks a free slot: RemoveOneParam creates one and AddOneParameterIfPossible reuses it. With
 * maxSize -1 the arrays grow when no free slot is left; with any other maxSize their length stays
 * fixed.
 */
using ParametersManager.Valorizations.Parameters;
using System;

namespace ATV320DriveV1DeviceServices.Common
{
    internal class ParamsAddresses
    {
        private ushort[] addresses;

        private IParameter[] parameters;

        /// <summary>
        /// Number of non-null parameter slots, counted at construction and kept in step by add and
        /// remove.
        /// </summary>
        private int count;

        /// <summary>
        /// -1 lets the arrays grow; any other value keeps them at their initial length.
        /// </summary>
        private int maxSize;

        public ParamsAddresses(ushort[] addresses, IParameter[] parameters) : this (addresses, parameters, -1)
        {
        }

        public ParamsAddresses(ushort[] addresses, IParameter[] parameters, int maxSize)
        {
            this.addresses = addresses;
            this.parameters = parameters;
            // count is the number of filled slots; slots already null are free.
            count = Array.FindAll(parameters, parameter => parameter != null).Length;
            this.maxSize = maxSize;
        }

        public ushort[] Addresses
        {
            get
            {
                return addresses;
            }
        }

        public IParameter GetParameter(int index)
        {
            return parameters[index];
        }

        public bool RemoveOneParam(IParameter paramToRemove)
        {
            // Only the first matching slot is cleared; its address becomes 0 and the array length
            // is unchanged.
            int index = Array.IndexOf(parameters, paramToRemove);
            if (index == -1 || index == int.MaxValue)
            {
                return false;
            }
            else
            {
                parameters[index] = null;
                addresses[index] = 0;
                count--;
                return true;
            }
        }

        public bool AddOneParameterIfPossible(IParameter paramToAdd, ushort address)
        {
            // try to get an empty parameter slot (i.e. a null IParameter)
            bool added = false;
            // The first null slot is reused, so removed positions are refilled before the arrays
            // grow.
            int index = Array.IndexOf(parameters, null);
            if (index == -1 || index == int.MaxValue)
            {
                // resizable ATB list
                if (maxSize == -1)
                {
                    // With no null slot every slot is filled, so count equals the length and both
                    // arrays grow by one: with three filled slots, count becomes 4 and the new
                    // pair goes into index 3. Array.Resize allocates new arrays, so Addresses then
                    // returns a new array.
                    count++;
                    Array.Resize(ref parameters, count);
                    Array.Resize(ref addresses, count);
                    parameters[count -1] = paramToAdd;
                    addresses[count - 1] = address;
                    added = true;
                }
            }
            else
            {
                added = true;
                count++;
                parameters[index] = paramToAdd;
                addresses[index] = address;
            }
            return added;
        }
    }
}
