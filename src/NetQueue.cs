/*
 * Circular-buffer FIFO queue whose Enqueue, Dequeue and Clear run under one lock. head_ marks the
 * oldest item and size_ the count, so a new item goes to slot (head_ + size_) modulo the array
 * length; a full array grows by 8 slots, with items copied back into order from index 0.
 */
using System;

public sealed class NetQueue<T>
{
    private readonly object lock_;
    private int head_;
    private int size_;
    private T[] items_;

    public NetQueue(int capacity)
    {
        this.lock_ = new object();
        items_ = new T[capacity];
    }

    public void Clear()
    {
        lock (lock_)
        {
            for (int i=0; i<items_.Length; i++)
            {
                items_[i] = default(T);
            }
            this.head_ = 0;
            this.size_ = 0;
        }
    }

    public int Size
    {
        get
        {
            return this.size_;
        }
    }

    public bool Dequeue(out T item)
    {
        lock (this.lock_)
        {
            if (this.size_ == 0)
            {
                item = default(T);
                return false;
            }
            item = this.items_[this.head_];
            this.items_[this.head_] = default(T);
            this.head_ = (this.head_ + 1) % this.items_.Length;
            this.size_--;
            return true;
        }
    }

    public void Enqueue(T item)
    {
        lock (this.lock_)
        {
            // With capacity 0, the first Enqueue grows the array to 8 before indexing, so the
            // modulo never divides by zero.
            if (this.size_ == this.items_.Length)
            {
                this.SetCapacity(this.items_.Length + 8);
            }

            int index = (this.head_ + this.size_) % this.items_.Length;
            this.items_[index] = item;
            this.size_++;
        }
    }

    private void SetCapacity(int new_size)
    {
        if (this.size_ == 0)
        {
            // No point in copying since the array is empty.
            this.items_ = new T[new_size];
            this.head_ = 0;
            return;
        }

        T[] new_myitems = new T[new_size];

        // Items form one contiguous run unless they wrap past the array end; with length 4, head 3
        // and size 4, 3+4-1=6 is not below 4, so slot 3 is copied first, then slots 0 to 2.
        if (this.head_ + this.size_ - 1 < this.items_.Length)
        {
            Array.Copy(this.items_, this.head_, new_myitems, 0, this.size_);
        }
        else
        {
            Array.Copy(this.items_, this.head_, new_myitems, 0, this.items_.Length - this.head_);
            Array.Copy(this.items_, 0, new_myitems, this.items_.Length - this.head_
                , this.size_ - (this.items_.Length - this.head_));
        }

        this.items_ = new_myitems;
        this.head_ = 0;
    }
}
