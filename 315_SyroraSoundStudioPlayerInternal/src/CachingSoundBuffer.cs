namespace Syrora.SoundStudio.Player.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;

  using MoreLinq;

  using Syrora.SoundStudio.Data.PlayerInterfaces;

  /// <summary>
  /// A class that can be used to create an immutable buffer of float values.
  /// </summary>
  /// <remarks>
  /// Derived classes should implement the <see cref="GetDesiredLength"/> and
  /// <see cref="FillBuffer"/> methods in order to define the length
  /// of the buffer and the values that will be stored.
  /// </remarks>
  internal abstract class CachingSoundBuffer : ISoundBuffer
  {
    /// <summary>                                                               
    /// Maximum length of block. Lengths over use over 32MB. The value added    
    /// is the number of single precision floating points in 32 MB.             
    /// </summary>                                                              
    const int maxBlockSize = 1024 * 1024 * 8 - 1;

    /// <summary>
    /// Set once in the constructor; when true, the size cap in CreateBuffer becomes four times
    /// larger.
    /// </summary>
    readonly bool suggestCache;

    /// <summary>
    /// When true, CreateBuffer allocates any length instead of falling back to uncached reads, so
    /// very long buffers can throw OutOfMemoryException.
    /// </summary>
    readonly bool forceCache;

    /// <summary>
    /// Once set, it is never cleared, so every later Read goes through FillBuffer directly, even
    /// after Reset or a change of BufferLength.
    /// </summary>
    bool noCaching;

    int requestedLength;

    /// <summary>
    /// Null until Initialize allocates it, again after Reset, and permanently when noCaching is
    /// set.
    /// </summary>
    float[] buffer;

    /// <summary>
    /// Set only when cachedRange has collapsed to a single interval covering the whole buffer;
    /// Cache then returns immediately.
    /// </summary>
    bool isCached;

    /// <summary>
    /// Nothing in this class reads or writes refCount.
    /// </summary>
    int? refCount;

    readonly object releaseLock = new object();

    /// <summary>
    /// Cached sample intervals.
    /// </summary>
    readonly IList<PairBuffer> cachedRange = new List<PairBuffer>();

    /// <summary>
    /// Fills the <paramref name="output"/> buffer with values from either this buffer (<paramref name="offset"/>)
    /// or an implementation selected fallback (<paramref name="targetOffset"/>). Returns the number of values added, given a
    /// desired <paramref name="count"/>.
    /// </summary>
    /// <remarks>
    /// <note type="note">Implementing methods should never add values outside the max length.</note>
    /// </remarks>
    /// <param name="offset">The offset of values to use from this buffer. If this is not available, only fallback values will be used.</param>
    /// <param name="count">How many values to copy.</param>
    /// <param name="targetOffset">The offset into <paramref name="output"/> where to start copy.</param>
    /// <param name="output">The buffer to fill.</param>
    protected abstract void FillBuffer(
      ref int offset,
      ref int count,
      int targetOffset,
      float[] output);

    /// <summary>
    /// Gets the desired length of the internal buffer.
    /// </summary>
    /// <returns>Returns the desired length or 0 if unknown.</returns>
    protected abstract int GetDesiredLength();

    /// <summary>
    /// Initializes a new instance of the <see cref="CachingSoundBuffer"/> class.
    /// </summary>
    /// <param name="length">The length of the buffer</param>
    /// <param name="forceCache">Whether memory cache always grow to max or fallback to calculation. This likely can cause OutOfMemoryExceptions.</param>
    /// <param name="suggestCache">Whether memory cache should grow large (128 MB) or medium (32 MB).</param>
    protected CachingSoundBuffer(int length, bool forceCache, bool suggestCache = false)
      : this(forceCache, suggestCache)
    {
      requestedLength = length;
      buffer = CreateBuffer(length);
    }

    protected CachingSoundBuffer(bool forceCache, bool suggestCache = false)
    {
      this.forceCache = forceCache;
      this.suggestCache = suggestCache;
    }

    /// <summary>
    /// Event raised whenever the values in the internal buffer are changed. Users of this class should use this
    /// to recalculate any memory dependencies.
    /// </summary>
    public event EventHandler BufferReset;

    /// <summary>
    /// Event raised whenever references to the buffer are released and the buffer may be deleted from memory.
    /// </summary>
    public event EventHandler ReferencesReleased;

    /// <summary>
    /// Gets or sets the length of the buffer. Setting this property will reset the buffer.
    /// </summary>
    public int BufferLength
    {
      get
      {
        if (requestedLength > 0)
        {
          return requestedLength;
        }

        return requestedLength = this.GetDesiredLength();
      }

      set
      {
        if (requestedLength != value)
        {
          requestedLength = value;
          Reset();
        }
      }
    }

    /// <summary>
    /// Reads <paramref name="count"/> somples at <paramref name="srcOffset"/> into <paramref name="output"/> and
    /// adjusts for <paramref name="dstOffset"/>.
    /// </summary>
    /// <param name="srcOffset">The start of samples in this buffer.</param>
    /// <param name="dstOffset">Where to start copying into output.</param>
    /// <param name="count">How many samples to copy.</param>
    /// <param name="output">The output where to copy into.</param>
    /// <param name="loop">Whether to loop when requested count exceeds max buffer length.</param>
    /// <returns>Returns how many samples written into output.</returns>
    public int Read(
      int srcOffset,
      int dstOffset,
      int count,
      float[] output,
      bool loop = true)
    {
      // The lock on cachedRange serialises Read, EnsureRange and Reset, so the buffer cannot be
      // nulled while a copy is in progress.
      lock (cachedRange)
      {
        // Allocation is deferred until the first read, because GetDesiredLength may only know the
        // length by then.
        Initialize();

        if (noCaching)
        {
          return this.ReadNonCached(
            srcOffset,
            dstOffset,
            count,
            output,
            loop);
        }

        // A local copy keeps the array in use for this whole read.
        var localBuffer = this.buffer;
        var bufferLength = this.buffer.Length;

        // Clamps count so the copy never writes past output; an equal sum is also clamped, which
        // leaves count unchanged.
        if (dstOffset + count >= output.Length)
        {
          count = output.Length - dstOffset;
        }

        // A source offset past the end wraps around; with a length of 1000, offset 2300 starts at
        // 300.
        var startPos = srcOffset % bufferLength;
        // Reads that reach or cross the end are split into a tail read, then any number of
        // whole-buffer passes, then a head read.
        if ((startPos + count) >= bufferLength)
        {
          var firstRead = bufferLength - startPos;
          Cache(
            cachedRange,
            localBuffer,
            startPos,
            firstRead);

          Buffer.BlockCopy(
            localBuffer,
            startPos * sizeof(float),
            output,
            dstOffset * sizeof(float),
            firstRead * sizeof(float));

          // Without looping, only the tail up to the end of the buffer is returned, so callers
          // receive fewer samples than they asked for.
          if (!loop)
          {
            return firstRead;
          }

          var next = count - firstRead;
          // Each whole pass copies the complete buffer to the next free position in output; the
          // position is dstOffset plus the samples already written.
          while (next >= bufferLength)
          {
            Cache(
              cachedRange,
              localBuffer,
              0,
              bufferLength);

            Buffer.BlockCopy(
              localBuffer,
              0,
              output,
              (dstOffset + count - next) * sizeof(float),
              bufferLength * sizeof(float));

            next -= bufferLength;
          }

          if (next > 0)
          {
            Cache(cachedRange, localBuffer, 0, next);

            Buffer.BlockCopy(
              localBuffer,
              0,
              output,
              (dstOffset + count - next) * sizeof(float),
              next * sizeof(float));
          }
        }
        else
        {
          Cache(cachedRange, localBuffer, startPos, count);

          Buffer.BlockCopy(
            localBuffer,
            startPos * sizeof(float),
            output,
            dstOffset * sizeof(float),
            count * sizeof(float));
        }

        // Returns count after clamping, which is the number written when looping.
        return count;
      }
    }

    /// <summary>
    /// Empties the buffer and clears allocated memory.
    /// </summary>
    public virtual void Reset()
    {
      // Clearing the ranges and nulling the buffer together makes the next Initialize allocate a
      // fresh array and refill it through FillBuffer.
      lock (this.cachedRange)
      {
        this.cachedRange.Clear();
        this.isCached = false;
        this.buffer = null;
      }

      // Raised outside the lock so that handlers can call back into Read without blocking.
      this.BufferReset?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Ensures that sample values are cached between <paramref name="start"/> and
    /// <paramref name="start"/> + <paramref name="count"/>.
    /// </summary>
    /// <param name="start">Start of cached range.</param>
    /// <param name="count">Number of cached values.</param>
    public void EnsureRange(int start, int count)
    {
      lock (this.cachedRange)
      {
        Initialize();

        if (noCaching)
        {
          return;
        }

        var localBuffer = this.buffer;
        var bufferLength = this.buffer.Length;

        // A range that runs past the end wraps to the start; the split assumes start is already
        // inside the buffer.
        if (start + count > bufferLength)
        {
          var firstRead = bufferLength - start;
          Cache(this.cachedRange, localBuffer, start, firstRead);
          Cache(
            this.cachedRange,
            localBuffer,
            0,
            count - firstRead);

          return;
        }

        Cache(this.cachedRange, localBuffer, start, count);
      }
    }

    protected virtual void OnCacheFilled()
    {
    }

    protected virtual void Initialize()
    {
      // The buffer is reused once allocated; under noCaching it stays null, so the length check
      // runs again on every call.
      if (this.buffer?.Length > 0)
      {
        return;
      }

      if (requestedLength == 0)
      {
        requestedLength = this.GetDesiredLength();
      }

      // A length of 1 is the minimum, so the modulo operations in Read never divide by zero.
      if (requestedLength == 0)
      {
        requestedLength = 1;
      }

      this.buffer = CreateBuffer(requestedLength);
    }

    int ReadNonCached(
      int srcOffset,
      int dstOffset,
      int count,
      float[] output,
      bool loop)
    {
      // Uses requestedLength because no array exists in this mode; Initialize has already made it
      // at least 1.
      var bufferLength = this.requestedLength;

      if (dstOffset + count >= output.Length)
      {
        count = output.Length - dstOffset;
      }

      var startPos = srcOffset % bufferLength;
      if ((startPos + count) >= bufferLength)
      {
        var firstRead = bufferLength - startPos;
        // FillBuffer may shrink next, but only firstRead, the planned amount, is used to advance.
        var next = firstRead;
        FillBuffer(ref startPos, ref next, dstOffset, output);

        if (!loop)
        {
          return firstRead;
        }

        var nextRead = count - firstRead;
        while (nextRead >= bufferLength)
        {
          startPos = 0;
          next = bufferLength;

          FillBuffer(
            ref startPos,
            ref next,
            dstOffset + count - nextRead,
            output);

          nextRead -= bufferLength;
        }

        if (nextRead > 0)
        {
          startPos = 0;
          next = nextRead;
          FillBuffer(
            ref startPos,
            ref next,
            dstOffset + count - nextRead,
            output);
        }
      }
      else
      {
        FillBuffer(ref startPos, ref count, dstOffset, output);
      }

      return count;
    }

    /// <summary>
    /// Fills only the parts of the requested interval that are not yet cached, then merges it into
    /// the sorted, non-overlapping list of cached intervals.
    /// </summary>
    void Cache(
      IList<PairBuffer> localRange,
      float[] localBuffer,
      int srcOffset,
      int count)
    {
      if (this.isCached)
      {
        return;
      }

      var start = srcOffset;
      var end = srcOffset + count;

      int notCachedStart;
      int sidx;
      int eidx;

      // A negative result means one existing interval already covers the whole request, so nothing
      // is generated.
      if ((notCachedStart = CheckCache(localRange, ref start, ref end, out sidx, out eidx)) < 0)
      {
        return;
      }

      var valuesStart = start;
      var valuesCount = end - start;

      // The target offset equals the source offset, so the generated values land at their own
      // positions in the cache array.
      this.FillBuffer(ref valuesStart, ref valuesCount, valuesStart, localBuffer);
      // If FillBuffer adjusted the range it produced, the overlap check is rerun on the range that
      // was actually filled.
      if (valuesStart != start || valuesCount != end - start)
      {
        start = valuesStart;
        end = valuesStart + valuesCount;
        notCachedStart = CheckCache(localRange, ref start, ref end, out sidx, out eidx);
      }

      // A new span touching intervals on both sides joins them into one; the intervals in between
      // are removed from the end backwards, so the indices stay valid.
      if (sidx >= 0 && eidx >= 0)
      {
        localRange[sidx].End = localRange[eidx].End;
        while (eidx > sidx)
        {
          localRange.RemoveAt(eidx--);
        }
      }
      else if (sidx >= 0)
      {
        localRange[sidx].End = end;
      }
      else if (eidx >= 0)
      {
        localRange[eidx].Start = start;
      }
      else if (notCachedStart >= 0)
      {
        if (notCachedStart < localRange.Count)
        {
          localRange.Insert(notCachedStart, new PairBuffer(start, end));
        }
        else
        {
          localRange.Add(new PairBuffer(start, end));
        }
      }

      // The cache counts as full when one interval runs from 0 to length - 1.
      if (localRange.Count == 1 && localRange[0].Start == 0 && localRange[0].End == this.buffer.Length - 1)
      {
        this.isCached = true;
        this.OnCacheFilled();
      }
    }

    /// <summary>
    /// Walks the sorted intervals, trims start and end to skip the overlapping cached parts, and
    /// reports the neighbours that touch (sidx, eidx) and the insertion index.
    /// </summary>
    int CheckCache(IList<PairBuffer> localRange, ref int start, ref int end, out int sidx, out int eidx)
    {
      sidx = eidx = -1;
      int i;
      for (i = 0; i < localRange.Count; i++)
      {
        var pair = localRange[i];

        // The comparisons are inclusive, so an interval that only touches the request at one end
        // still counts as adjacent and is merged.
        if (pair.End < start)
        {
          continue;
        }

        if (pair.Start > end)
        {
          break;
        }

        if (pair.Start <= start && pair.End >= end)
        {
          return -1;
        }

        if (pair.Start <= start)
        {
          start = pair.End;
          sidx = i;
        }
        else if (pair.End >= end)
        {
          end = pair.Start;
          eidx = i;
          break;
        }
      }

      return i;
    }

    float[] CreateBuffer(int length)
    {
      // maxBlockSize is 8 Mi - 1 floats, about 32 MB; suggestCache raises the cap to about 128 MB.
      var maximumLength = this.suggestCache ? maxBlockSize * 4 : maxBlockSize;
      if (noCaching || (length > maximumLength && !this.forceCache))
      {
        noCaching = true;
        return null;
      }

      try
      {
        return new float[length];
      }
      catch (OutOfMemoryException)
      {
        // An allocation failure turns caching off for good instead of letting the exception
        // propagate.
        noCaching = true;
        return null;
      }
    }

    /// <summary>
    /// Holds a cached sample interval as Start and End positions.
    /// </summary>
    class PairBuffer : IComparable<PairBuffer>
    {
      public PairBuffer(int s, int e)
      {
        this.Start = s;
        this.End = e;
      }

      public int Start { get; set; }

      public int End { get; set; }

      public int CompareTo(PairBuffer other)
      {
        return this.Start.CompareTo(other.Start);
      }
    }
  }
}
